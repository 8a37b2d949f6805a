using System.Collections.Generic;
using UnityEngine;

namespace garvovel
{
    /// <summary>
    /// The bridge to the controller service: a stand-in for the device, which is not here. It keeps
    /// plain state: the handedness and the bound MAC address of each slot as last set, and the right
    /// controller's connection, pointing, touchpad and buttons, which the host sets. Binding an
    /// address to slot 0 connects that controller, as the service does; holding home for a second
    /// recenters it. ReadState reports the right controller; no left one is connected. The device
    /// name is empty and the yaw rotation zero.
    /// </summary>
    internal class AndroidServiceControllerProvider : IControllerProvider
    {
        private const float RecenterHoldSeconds = 1f;

        private static GarvovelControllerHandedness _handedness = GarvovelControllerHandedness.Right;
        private static readonly Dictionary<int, string> _macAddresses = new Dictionary<int, string>();
        private static readonly ControllerState _right = new ControllerState();
        private static float _homeDownTime;

        public void OnPause()
        {
        }

        public void OnResume()
        {
        }

        public void ReadState(ControllerState outState, bool isRightController)
        {
            ControllerState state = isRightController ? _right : new ControllerState();
            outState.connectionState = state.connectionState;
            outState.errorDetails = state.errorDetails;
            outState.orientation = state.orientation;
            outState.isTouching = state.isTouching;
            outState.touchPos = state.touchPos;
            outState.triggerButtonState = state.triggerButtonState;
            outState.appButtonState = state.appButtonState;
            outState.homeButtonState = state.homeButtonState;
            outState.returnButtonState = state.returnButtonState;
            outState.recentered = state.recentered;
            // A recenter is reported once.
            state.recentered = false;
        }

        // The host's side: the controller connects or leaves, is pointed, touched and pressed.
        public static void HostSetConnected(bool connected)
        {
            _right.connectionState = connected ? GarvovelConnectionState.Connected : GarvovelConnectionState.Disconnected;
        }

        public static void HostPoint(float yaw, float pitch)
        {
            _right.orientation = Quaternion.Euler(pitch, yaw, 0);
        }

        public static void HostTouch(bool touching, Vector2 position)
        {
            _right.isTouching = touching;
            _right.touchPos = position;
        }

        /// <summary>
        /// The button is "trigger", "app", "home" or "return"; false for another name.
        /// </summary>
        public static bool HostSetButton(string button, bool down)
        {
            switch (button)
            {
                case "trigger":
                    _right.triggerButtonState = down;
                    return true;
                case "app":
                    _right.appButtonState = down;
                    return true;
                case "return":
                    _right.returnButtonState = down;
                    return true;
                case "home":
                    if (down)
                    {
                        _homeDownTime = Time.realtimeSinceStartup;
                    }
                    else if (_right.homeButtonState && Time.realtimeSinceStartup - _homeDownTime >= RecenterHoldSeconds)
                    {
                        _right.recentered = true;
                    }
                    _right.homeButtonState = down;
                    return true;
            }
            return false;
        }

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
            if (index == 0 && !string.IsNullOrEmpty(macAddress))
            {
                HostSetConnected(true);
            }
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
