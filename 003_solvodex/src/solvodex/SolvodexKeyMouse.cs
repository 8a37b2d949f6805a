/*
 * A persistent Unity component that opens the key/mouse peripheral once and keeps its handle in a
 * static field shared with every instance. Update reads the position each frame into a static
 * cache, OnGUI draws the button state and that cached position, and OnDestroy closes the device.
 */
using System;
using UnityEngine;

namespace solvodex
{
    public class SolvodexKeyMouse : MonoBehaviour
    {
        private static IntPtr device = IntPtr.Zero;
        private static Vector3 pos = Vector3.zero;

        public static void OpenDevice()
        {
            // The named GameObject acts as the open-once guard; a second call finds it and neither
            // opens another handle nor adds another component.
            if (null == GameObject.Find("_SolvodexKeyMouse_Device"))
            {
                device = SolvodexPeripheral.OpenPeripheralDevice(DPNP_DEVICE_TYPE.DPNP_DEVICE_TYPE_KEYMOUSE);
                var obj = new GameObject("_SolvodexKeyMouse_Device");
                obj.AddComponent<SolvodexKeyMouse>();
                // Surviving scene loads keeps OnDestroy, and so the close call, from running on a
                // scene change.
                DontDestroyOnLoad(obj);//将物体移到 DontDestroyOnLoad 场景下
            }
        }

        void Update()
        {
            if (device != IntPtr.Zero)
            {
                pos = SolvodexPeripheral.DpnupReadDevicePosition(device, 0x0200);
            }
        }

        void OnGUI()
        {
            if (device != IntPtr.Zero)
            {
                // Only a result of exactly 1 counts as pressed; every other value is shown as up.
                var success = SolvodexPeripheral.DpnupReadDeviceButton(device, 0x000A);
                if (1 == success)
                {
                    GUI.Label(new Rect(10, 10, 600, 50), "Keyboard A Down.");
                }
                else
                {
                    GUI.Label(new Rect(10, 10, 600, 50), "Keyboard A Up.");
                }

                GUI.Label(new Rect(10, 60, 600, 50), "mouse postion:" + pos);
            }
        }

        void OnDestroy()
        {
            // Passed by ref so the close call can update the shared static handle.
            SolvodexPeripheral.ClosePeripheralDevice(ref device);
            Debug.Log("Close KeyMouse Device!");
        }
    }
}
