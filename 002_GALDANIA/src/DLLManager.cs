using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GALDANIA
{
    /// <summary>
    /// Status the device library reports through the MsgTypeCallBack: a HID device coming and
    /// going, and the steps and result of a DFU flash.
    /// </summary>
    public enum MsgType
    {
        ConnectHidDevice,
        DisConnectHidDevice,
        UpgradeFail,
        UpgradeSuccess,
        ReadDfuFileFail,
        EnterDfuFail,
        EnterDfuSuccess,
        OptionBytes,
        Erase,
        MutipleDevice
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void MsgTypeCallBack(MsgType type);

    /// <summary>
    /// Receives the ANSI name of a DFU device the searches found ("GD_n…", "ST_n…"), or
    /// "NOGDDFU"/"NOSTDFU" when none is there.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DeviceTypeCallBack(IntPtr name);

    [StructLayout(LayoutKind.Sequential)]
    public struct ValrevioDeviceVID
    {
        public int hmdHardwareVId;
    }

    /// <summary>
    /// Ids of the HID device: deviceTypeID 1 headset, 2 and 3 controller, 4 base station; the
    /// firmware version is PrimarySoftwareVId.SecondarySoftwareVId.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DeviceIDS
    {
        public int deviceTypeID;
        public int HardwareVId;
        public int PrimarySoftwareVId;
        public int SecondarySoftwareVId;
    }

    /// <summary>
    /// Bindings of the device library, which finds the headset, base station and controllers
    /// over HID, puts them into DFU and flashes them with the GD or ST bootloader. The project's
    /// code never names the library: "ValrevioDevice" (ValrevioDevice.dll) is the name chosen
    /// here.
    /// </summary>
    public static class DLLManager
    {
        public const string DeviceLibrary = "ValrevioDevice";

        [DllImport(DeviceLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterMsgFuncCallBack(MsgTypeCallBack callBack);

        [DllImport(DeviceLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterDeviceTypeCallBack(DeviceTypeCallBack callBack);

        [DllImport(DeviceLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern void search_Valrevio_Device();

        [DllImport(DeviceLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SearchGDDFU();

        [DllImport(DeviceLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SearchSTDFU();

        [DllImport(DeviceLibrary, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Is_Search_dfu();

        [DllImport(DeviceLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EnterDFU();

        [DllImport(DeviceLibrary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void UpgradeValrevioGDHardware(StringBuilder path, ref float progress);

        [DllImport(DeviceLibrary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void UpgradeValrevioSTHardware(StringBuilder path, ref float progress);

        [DllImport(DeviceLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern ValrevioDeviceVID get_Valrevio_DeviceVID();

        [DllImport(DeviceLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern DeviceIDS get_Valrevio_DeviceTypeID();

        [DllImport(DeviceLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SuccessOver();

        [DllImport(DeviceLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern void close_Valrevio_Device();

        [DllImport(DeviceLibrary, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Close_Search_Dfu();
    }
}
