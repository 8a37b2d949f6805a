// The launcher's start, SDK part: the key-mouse peripheral's overlay (SolvodexKeyMouseInit opens the device when
// the scene starts; SolvodexKeyMouse shows whether its key A is down and where its pointer is) and, when asked, the
// LAN control link. Host commands:
//   keymouse X Y A  the key-mouse's pointer moves to X Y and its key A goes down (A = 1) or up (A = 0); one frame
//                   runs and the overlay's labels are printed
//   lan ROLE        starts the LAN control link as "server" or "client"; the link stays on the address in
//                   SOLVODEX_LAN_ADDRESS, which is set to 127.0.0.1 when it is not set
//   controller ...  the handheld controller (the device's side, garvovel.AndroidServiceControllerProvider):
//                   connect | disconnect; press B | release B (B: trigger, app, home, return; home held a second
//                   recenters); touch X Y (a finger on the pad, 0..1 from its top left) | lift; swipe left | right |
//                   up | down; point YAW PITCH (degrees). One frame runs after each
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using solvodex;

public static partial class LauncherStart
{
    // The key-mouse's number for key A, as SolvodexKeyMouse reads it.
    private const int KeyMouseKeyA = 0x000A;

    [DllImport("SolvodexUnity")]
    private static extern void StandIn_MoveKeyMouse(float x, float y, float z);

    [DllImport("SolvodexUnity")]
    private static extern void StandIn_SetKeyMouseButton(int index, int pressed);

    static partial void BuildSdk(GameObject[] scene)
    {
        scene[0].AddComponent<SolvodexKeyMouseInit>();
    }

    static partial void RunSdkCommand(string command, string argument, ref bool handled)
    {
        if (command == "keymouse")
        {
            string[] values = argument.Split(' ');
            float x, y;
            int pressed;
            handled = true;
            if (values.Length != 3 || !float.TryParse(values[0], out x) || !float.TryParse(values[1], out y) || !int.TryParse(values[2], out pressed))
            {
                Console.Out.WriteLine("usage: keymouse X Y A");
                return;
            }
            StandIn_MoveKeyMouse(x, y, 0);
            StandIn_SetKeyMouseButton(KeyMouseKeyA, pressed);
            RunFrames(1);
            foreach (string label in GUI.hostLabels)
            {
                Console.Out.WriteLine(label);
            }
        }
        else if (command == "lan" && (argument == "server" || argument == "client"))
        {
            if (Environment.GetEnvironmentVariable("SOLVODEX_LAN_ADDRESS") == null)
            {
                Environment.SetEnvironmentVariable("SOLVODEX_LAN_ADDRESS", "127.0.0.1");
            }
            new GameObject("LanLink").AddComponent<SolvodexNetworkBehaviour>().isServer = argument == "server";
            RunFrames(1);
            handled = true;
        }
        else if (command == "controller")
        {
            handled = true;
            if (!RunControllerCommand(argument.Split(' ')))
            {
                Console.Out.WriteLine("usage: controller connect|disconnect|press B|release B|touch X Y|lift|swipe D|point YAW PITCH");
                return;
            }
            RunFrames(1);
        }
    }

    private static bool RunControllerCommand(string[] values)
    {
        float x = 0, y = 0;
        bool twoNumbers = values.Length == 3 && float.TryParse(values[1], out x) && float.TryParse(values[2], out y);
        switch (values[0])
        {
            case "connect":
            case "disconnect":
                garvovel.AndroidServiceControllerProvider.HostSetConnected(values[0] == "connect");
                return true;
            case "press":
            case "release":
                return values.Length == 2 && garvovel.AndroidServiceControllerProvider.HostSetButton(values[1], values[0] == "press");
            case "touch":
                if (twoNumbers)
                {
                    garvovel.AndroidServiceControllerProvider.HostTouch(true, new Vector2(x, y));
                }
                return twoNumbers;
            case "lift":
                garvovel.AndroidServiceControllerProvider.HostTouch(false, Vector2.zero);
                return true;
            case "swipe":
                int index = values.Length == 2 ? Array.IndexOf(new string[] { "left", "right", "up", "down" }, values[1]) : -1;
                if (index < 0)
                {
                    return false;
                }
                // From the pad's centre, a third and more of it that way; its y grows downwards.
                Vector2 centre = new Vector2(0.5f, 0.5f);
                garvovel.AndroidServiceControllerProvider.HostTouch(true, centre);
                RunFrames(1);
                garvovel.AndroidServiceControllerProvider.HostTouch(true, centre + 0.4f * new Vector2[] { Vector2.left, Vector2.right, Vector2.down, Vector2.up }[index]);
                RunFrames(1);
                garvovel.AndroidServiceControllerProvider.HostTouch(false, Vector2.zero);
                return true;
            case "point":
                if (twoNumbers)
                {
                    garvovel.AndroidServiceControllerProvider.HostPoint(x, y);
                }
                return twoNumbers;
        }
        return false;
    }
}
