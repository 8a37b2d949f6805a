namespace garvovel
{
    /// <summary>
    /// Hands out the connected controllers. No controller device is connected here, so
    /// RightController is null, which the callers read as "no controller".
    /// </summary>
    public static class GarvovelControllerManager
    {
        public static GarvovelController RightController
        {
            get { return null; }
        }
    }
}
