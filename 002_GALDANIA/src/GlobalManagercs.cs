using System;

namespace GALDANIA
{
    /// <summary>
    /// State shared by the wizard: the latest firmware versions (set from App.config in
    /// Window_Loaded), the ids of the connected HID device, and the firmware files.
    /// </summary>
    public static class GlobalManagercs
    {
        public static float T2_late_hmd;
        public static float T2PRO_late_hmd;
        public static float T2PRO_late_controller;
        public static float T2_BASE_Version;
        public static float CV1_head;
        public static float CV1_controller;
        public static float CV1_basestation;

        public static ValrevioDeviceVID ValrevioDeviceVIDT;
        public static DeviceIDS DeviceIDST;

        /// <summary>
        /// Folder of the firmware files beside the program. A file name with "GD" in it is
        /// flashed with the GD bootloader, any other with the ST one.
        /// </summary>
        public static string firmwareFilePath = AppDomain.CurrentDomain.BaseDirectory + "Firmware\\";
        public static string T2_HEAD = "T2_HEAD.dfu";
        public static string T2PRO_ST_HEAD = "T2PRO_ST_HEAD.dfu";
        public static string T2PRO_GD_HEAD = "T2PRO_GD_HEAD.dfu";
        public static string T2_HAND = "T2_HAND.dfu";
        public static string T2_BASE = "T2_BASE.dfu";
        public static string CV1_HEAD = "CV1_HEAD.bin";
        public static string CV1_HAND = "CV1_HAND.bin";
        public static string CV1_BASE = "CV1_BASE.bin";
    }
}
