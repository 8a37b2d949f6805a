using System.Collections.Generic;

namespace garvovel
{
    /// <summary>
    /// The bridge to the controller service. It is a device: here it keeps plain state. The
    /// handedness and the bound MAC address of each slot are what was last set; no controller is
    /// connected, so the device name is empty and the yaw rotation is zero.
    /// </summary>
    public static class AndroidServiceControllerProvider
    {
        private static GarvovelControllerHandedness _handedness = GarvovelControllerHandedness.Right;
        private static readonly Dictionary<int, string> _macAddresses = new Dictionary<int, string>();

        public static GarvovelControllerHandedness GetHandedness()
        {
            return _handedness;
        }

        public static void SetHandedness(int handedness)
        {
            _handedness = (GarvovelControllerHandedness)handedness;
        }

        public static string GetDeviceName()
        {
            return string.Empty;
        }

        /// <summary>
        /// The address bound to the slot, or an empty string while none is bound.
        /// </summary>
        public static string GetMacAddress(int index)
        {
            string macAddress;
            return _macAddresses.TryGetValue(index, out macAddress) ? macAddress : string.Empty;
        }

        public static void ResetMacAddress(int index, string macAddress)
        {
            _macAddresses[index] = macAddress;
        }

        public static void ResetRightYawRotation()
        {
        }

        public static void ResetLeftYawRotation()
        {
        }

        public static float GetRightYawRotation()
        {
            return 0f;
        }
    }
}
