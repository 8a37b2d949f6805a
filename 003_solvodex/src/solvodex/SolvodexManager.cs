/*
 * Supplies the VR runtime's figures: DeviceInfo builds a fresh dpnnDeviceInfo on each read by
 * querying the native settings key by key, while worldScale and minimumVsync are plain statics any
 * caller can change.
 */
using System;
using System.Runtime.InteropServices;

namespace solvodex
{
    /// <summary>
    /// The VR runtime's figures: the headset's display (read from the runtime's settings), the
    /// world's scale in metres per unit and the minimum vsync interval.
    /// </summary>
    public static class SolvodexManager
    {
        public const string IxdavioUnityVersion = "1.0";

        public static float worldScale = 1.0f;

        public static int minimumVsync = 1;

        public static dpnnDeviceInfo DeviceInfo
        {
            get
            {
                // Nothing is cached, so each read queries the runtime again; a key with no value
                // reads as 0.
                dpnnDeviceInfo info = new dpnnDeviceInfo();
                info.ipd = GetFloat("ipd");
                info.resolution_x = GetInt("resolution_x");
                info.resolution_y = GetInt("resolution_y");
                info.fov_x = GetFloat("fov_x");
                info.fov_y = GetFloat("fov_y");
                return info;
            }
        }

        private static int GetInt(string key)
        {
            // StringToHGlobalAnsi allocates unmanaged memory, so FreeHGlobal must follow the
            // native call.
            IntPtr name = Marshal.StringToHGlobalAnsi(key);
            int value = Composer.DpnuGetIntValue(name, 0);
            Marshal.FreeHGlobal(name);
            return value;
        }

        private static float GetFloat(string key)
        {
            IntPtr name = Marshal.StringToHGlobalAnsi(key);
            // The default is passed as an int 0 because Composer's float getter declares its
            // default that way.
            float value = Composer.DpnuGetFloatValue(name, 0);
            Marshal.FreeHGlobal(name);
            return value;
        }
    }
}
