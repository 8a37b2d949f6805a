using System;

namespace solvodex
{
    /// <summary>
    /// The Polaris controllers' keys and axes, read from the Polaris peripheral by their Polaris_Key and
    /// Polaris_Axis numbers. While no controller is connected every key is up and every axis is 0.
    /// </summary>
    public static class Polaris
    {
        private static IntPtr _device = IntPtr.Zero;

        public static bool GetKey(Polaris_Key key)
        {
            return DpnpUnity.DpnupReadDeviceButton(Device(), (int)key) == 1;
        }

        public static int GetAxis(Polaris_Axis axis)
        {
            return (int)DpnpUnity.DpnupReadDeviceAxis(Device(), (int)axis);
        }

        private static IntPtr Device()
        {
            if (_device == IntPtr.Zero)
            {
                _device = SolvodexPeripheral.OpenPeripheralDevice(DPNP_DEVICE_TYPE.DPNP_DEVICE_TYPE_POLARIS);
            }
            return _device;
        }
    }
}
