using System;
using UnityEngine;

namespace solvodex
{
    /// <summary>
    /// DpnpUnity's peripheral calls in the shapes SolvodexKeyMouse and Polaris use: a value is returned
    /// rather than written to a buffer, and a device is opened by its type and closed by reference.
    /// </summary>
    public static class SolvodexPeripheral
    {
        /// <summary>
        /// Opens the first device of the type; IntPtr.Zero when none is connected.
        /// </summary>
        public static IntPtr OpenPeripheralDevice(DPNP_DEVICE_TYPE type)
        {
            IntPtr deviceId = DpnpUnity.DpnupGetDeviceId(type, 0);
            return deviceId == IntPtr.Zero ? IntPtr.Zero : DpnpUnity.DpnupOpenDevice(deviceId);
        }

        public static Vector3 DpnupReadDevicePosition(IntPtr device, int index)
        {
            float[] position = new float[DpnpUnity.DPNP_VALUE_TYPE_SIZE_POSITION];
            DpnpUnity.DpnupReadDevicePosition(device, index, position);
            return new Vector3(position[0], position[1], position[2]);
        }

        public static int DpnupReadDeviceButton(IntPtr device, int index)
        {
            return DpnpUnity.DpnupReadDeviceButton(device, index);
        }

        public static void ClosePeripheralDevice(ref IntPtr device)
        {
            if (device != IntPtr.Zero)
            {
                DpnpUnity.DpnupCloseDevice(device);
                device = IntPtr.Zero;
            }
        }
    }
}
