// The launcher's start, SDK part: the key-mouse peripheral's overlay (SolvodexKeyMouseInit opens the device when
// the scene starts; SolvodexKeyMouse shows whether its key A is down and where its pointer is) and, when asked, the
// LAN control link. Host commands:
//   keymouse X Y A  the key-mouse's pointer moves to X Y and its key A goes down (A = 1) or up (A = 0); one frame
//                   runs and the overlay's labels are printed
//   lan ROLE        starts the LAN control link as "server" or "client"; the link stays on the address in
//                   SOLVODEX_LAN_ADDRESS, which is set to 127.0.0.1 when it is not set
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
            StandIn_MoveKeyMouse(float.Parse(values[0]), float.Parse(values[1]), 0);
            StandIn_SetKeyMouseButton(KeyMouseKeyA, int.Parse(values[2]));
            RunFrames(1);
            foreach (string label in GUI.hostLabels)
            {
                Console.Out.WriteLine(label);
            }
            handled = true;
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
    }
}
