namespace garvovel
{
    /// <summary>
    /// Holds the kinds of input module a controller can drive.
    /// </summary>
    public static class GarvovelInputModuleManager
    {
        public enum InputType
        {
            Point
        }
    }
}
