/// <summary>
/// What a row of CinemaBrightVolumeSetBtns sets.
/// </summary>
public enum CinemaWindowType
{
    Brightness,
    Volume
}
