namespace solvodex
{
    /// <summary>
    /// How the camera rig's time wrap runs: Manual while the view is locked, Loop otherwise.
    /// </summary>
    public enum CameraTimeWrap
    {
        Manual,
        Loop
    }
}
