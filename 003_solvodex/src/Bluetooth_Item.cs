using System.Runtime.InteropServices;

/// <summary>
/// One device of the Bluetooth scan list, as SolvodexJNI.GetBluetoothScannedDev writes it: entries
/// lie back to back, each a 256-byte name, a 32-byte address (both NUL-terminated UTF-8) and a
/// 4-byte state (a BluetoothActions STATE_ value). The sizes are this project's choice, not the
/// device's; the native side must use the same.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct Bluetooth_Item
{
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string name;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string addr;

    public int state;
}
