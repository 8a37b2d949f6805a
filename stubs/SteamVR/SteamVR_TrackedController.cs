// Stand-in for the SteamVR plug-in's SteamVR_TrackedController: plain replacement so the tutorial's code runs; not
// the real component. Each frame it reads its device's state from the OpenVR stand-in and raises an event when a
// button is pressed or let go, or the touchpad is touched or left, as the plug-in does.
using UnityEngine;
using Valve.VR;

public struct ClickedEventArgs
{
    public uint controllerIndex;
    public float padX;
    public float padY;
}

public delegate void ClickedEventHandler(object sender, ClickedEventArgs e);

public class SteamVR_TrackedController : MonoBehaviour
{
    // No device until SetDeviceIndex gives one.
    public uint controllerIndex = uint.MaxValue;

    public event ClickedEventHandler MenuButtonClicked;
    public event ClickedEventHandler TriggerClicked;
    public event ClickedEventHandler SteamClicked;
    public event ClickedEventHandler PadClicked;
    public event ClickedEventHandler PadUnclicked;
    public event ClickedEventHandler PadTouched;
    public event ClickedEventHandler PadUntouched;
    public event ClickedEventHandler Gripped;

    private VRControllerState_t _state;
    private bool _triggerPressed;
    private bool _steamPressed;
    private bool _menuPressed;
    private bool _padPressed;
    private bool _padTouched;
    private bool _gripped;

    public void SetDeviceIndex(int index)
    {
        controllerIndex = (uint)index;
    }

    void Update()
    {
        CVRSystem system = OpenVR.System;
        if (system == null || !system.GetControllerState(controllerIndex, ref _state, (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(VRControllerState_t))))
        {
            return;
        }
        ClickedEventArgs e;
        e.controllerIndex = controllerIndex;
        e.padX = _state.rAxis0.x;
        e.padY = _state.rAxis0.y;

        if (Edge(_state.ulButtonPressed, EVRButtonId.k_EButton_SteamVR_Trigger, ref _triggerPressed) && _triggerPressed)
        {
            Raise(TriggerClicked, e);
        }
        if (Edge(_state.ulButtonPressed, EVRButtonId.k_EButton_ApplicationMenu, ref _menuPressed) && _menuPressed)
        {
            Raise(MenuButtonClicked, e);
        }
        if (Edge(_state.ulButtonPressed, EVRButtonId.k_EButton_System, ref _steamPressed) && _steamPressed)
        {
            Raise(SteamClicked, e);
        }
        if (Edge(_state.ulButtonPressed, EVRButtonId.k_EButton_Grip, ref _gripped) && _gripped)
        {
            Raise(Gripped, e);
        }
        if (Edge(_state.ulButtonPressed, EVRButtonId.k_EButton_SteamVR_Touchpad, ref _padPressed))
        {
            Raise(_padPressed ? PadClicked : PadUnclicked, e);
        }
        if (Edge(_state.ulButtonTouched, EVRButtonId.k_EButton_SteamVR_Touchpad, ref _padTouched))
        {
            Raise(_padTouched ? PadTouched : PadUntouched, e);
        }
    }

    // True when the button's bit differs from what was seen last; the new state is kept.
    private static bool Edge(ulong buttons, EVRButtonId button, ref bool down)
    {
        bool now = (buttons & (1ul << (int)button)) != 0;
        if (now == down)
        {
            return false;
        }
        down = now;
        return true;
    }

    private void Raise(ClickedEventHandler handler, ClickedEventArgs e)
    {
        if (handler != null)
        {
            handler(this, e);
        }
    }
}
