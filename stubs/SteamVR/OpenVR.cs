// Stand-in for the OpenVR API of the SteamVR plug-in (Valve.VR): plain replacement so the tutorial's code runs; not
// the real runtime. SteamVR is the host and its tracked devices (headset, controllers) are devices: the system
// keeps each device's state (connected, properties, pressed and touched buttons, touchpad position) and answers
// from it. The host (the tutorial's start, or a test) changes that state through the Host* methods.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Valve.VR
{
    public enum ETrackedControllerRole
    {
        Invalid = 0,
        LeftHand = 1,
        RightHand = 2,
    }

    public enum ETrackedPropertyError
    {
        TrackedProp_Success = 0,
        TrackedProp_UnknownProperty = 4,
        TrackedProp_InvalidDevice = 5,
    }

    public enum ETrackedDeviceProperty
    {
        Prop_ControllerRoleHint_Int32 = 3007,
        Prop_VendorSpecific_Reserved_Start = 10000,
    }

    public enum EVRButtonId
    {
        k_EButton_System = 0,
        k_EButton_ApplicationMenu = 1,
        k_EButton_Grip = 2,
        k_EButton_Axis0 = 32,
        k_EButton_Axis1 = 33,
        k_EButton_SteamVR_Touchpad = 32,
        k_EButton_SteamVR_Trigger = 33,
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VRControllerAxis_t
    {
        public float x;
        public float y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VRControllerState_t
    {
        public uint unPacketNum;
        public ulong ulButtonPressed;
        public ulong ulButtonTouched;
        public VRControllerAxis_t rAxis0;
        public VRControllerAxis_t rAxis1;
        public VRControllerAxis_t rAxis2;
        public VRControllerAxis_t rAxis3;
        public VRControllerAxis_t rAxis4;
    }

    public class CVRSystem
    {
        private class Device
        {
            public bool connected;
            public readonly Dictionary<ETrackedDeviceProperty, ulong> properties = new Dictionary<ETrackedDeviceProperty, ulong>();
            public VRControllerState_t state;
        }

        private readonly Dictionary<uint, Device> _devices = new Dictionary<uint, Device>();

        public bool IsTrackedDeviceConnected(uint unDeviceIndex)
        {
            Device device;
            return _devices.TryGetValue(unDeviceIndex, out device) && device.connected;
        }

        public int GetInt32TrackedDeviceProperty(uint unDeviceIndex, ETrackedDeviceProperty prop, ref ETrackedPropertyError pError)
        {
            return (int)GetProperty(unDeviceIndex, prop, ref pError);
        }

        public ulong GetUint64TrackedDeviceProperty(uint unDeviceIndex, ETrackedDeviceProperty prop, ref ETrackedPropertyError pError)
        {
            return GetProperty(unDeviceIndex, prop, ref pError);
        }

        // False for a slot with no connected device, as the runtime answers.
        public bool GetControllerState(uint unControllerDeviceIndex, ref VRControllerState_t pControllerState, uint unControllerStateSize)
        {
            Device device;
            if (!_devices.TryGetValue(unControllerDeviceIndex, out device) || !device.connected)
            {
                return false;
            }
            pControllerState = device.state;
            return true;
        }

        private ulong GetProperty(uint index, ETrackedDeviceProperty prop, ref ETrackedPropertyError error)
        {
            Device device;
            if (!_devices.TryGetValue(index, out device))
            {
                error = ETrackedPropertyError.TrackedProp_InvalidDevice;
                return 0;
            }
            ulong value;
            if (!device.properties.TryGetValue(prop, out value))
            {
                error = ETrackedPropertyError.TrackedProp_UnknownProperty;
                return 0;
            }
            error = ETrackedPropertyError.TrackedProp_Success;
            return value;
        }

        private Device At(uint index)
        {
            Device device;
            if (!_devices.TryGetValue(index, out device))
            {
                device = new Device();
                _devices[index] = device;
            }
            return device;
        }

        // Host: a device in this slot is connected or not.
        public void HostSetConnected(uint index, bool connected)
        {
            At(index).connected = connected;
        }

        // Host: the device reports this value for the property.
        public void HostSetProperty(uint index, ETrackedDeviceProperty prop, ulong value)
        {
            At(index).properties[prop] = value;
        }

        // Host: a button of the device is held down or let go.
        public void HostSetButton(uint index, EVRButtonId button, bool pressed)
        {
            Device device = At(index);
            ulong mask = 1ul << (int)button;
            device.state.ulButtonPressed = pressed ? device.state.ulButtonPressed | mask : device.state.ulButtonPressed & ~mask;
        }

        // Host: a finger rests on the touchpad at (x, y), from -1 to 1, or is lifted.
        public void HostTouchPad(uint index, bool touched, float x, float y)
        {
            Device device = At(index);
            ulong mask = 1ul << (int)EVRButtonId.k_EButton_SteamVR_Touchpad;
            device.state.ulButtonTouched = touched ? device.state.ulButtonTouched | mask : device.state.ulButtonTouched & ~mask;
            device.state.rAxis0.x = touched ? x : 0f;
            device.state.rAxis0.y = touched ? y : 0f;
        }
    }

    public class OpenVR
    {
        // The running runtime's system (the plug-in starts SteamVR before the scene runs).
        public static CVRSystem System { get; private set; } = new CVRSystem();

        // Host: SteamVR starts afresh, with no devices (a new run, or the next test).
        public static void HostRestart()
        {
            System = new CVRSystem();
        }
    }
}
