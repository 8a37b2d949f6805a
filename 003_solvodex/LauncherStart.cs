// The launcher's start: it does the host's part. It builds the main scene's root objects that the code finds by
// name, adds the project's components to them, runs the player loop and reads host input from standard input:
//   frames N   run N frames (60 a second)
//   key K      press the key K (a UnityEngine.KeyCode name, e.g. Escape) and run the two frames it is seen in
//   click PATH click the active object at PATH (as GameObject.Find takes it) and run one frame
//   quit       end the program (so does the end of input, and Application.Quit)
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public static class LauncherStart
{
    private const int FrameMilliseconds = 1000 / 60;

    public static void Main(string[] args)
    {
        BuildMainScene();
        PlayerLoop.RunFrame();
        string line;
        while (!PlayerLoop.quitRequested && (line = Console.ReadLine()) != null)
        {
            RunCommand(line.Trim());
        }
        Console.Out.WriteLine("quit");
    }

    // The main scene's hierarchy as the code looks it up (GameObject.Find and FindObjectOfType).
    public static GameObject BuildMainScene()
    {
        GameObject eventSystem = new GameObject("EventSystem");
        eventSystem.AddComponent<EventSystem>();
        eventSystem.AddComponent<solvodex.SolvodexPointerInputModule>();
        GameObject ui = new GameObject("UI");
        GameObject rig = Child(ui, "SolvodexCameraRig");
        rig.AddComponent<solvodex.SolvodexCameraRig>();
        rig.AddComponent<solvodex.GazeCursor>();
        Child(rig, "TrackingSpace/CenterEyeAnchor").AddComponent<Camera>();
        ui.AddComponent<solvodex.InputAdaptor>();
        ui.AddComponent<InputMessageCenter>();
        GameObject launcherApp = Child(ui, "ViewCalibrator/LauncherApp");
        Child(launcherApp, "MenuLayer/Home");
        Child(launcherApp, "MenuLayer/Video/ListWindow/SearchEntry");
        ui.AddComponent<BackendDebuger>();
        return ui;
    }

    // Finds or creates the child at the given path of names below the parent.
    public static GameObject Child(GameObject parent, string path)
    {
        Transform current = parent.transform;
        foreach (string name in path.Split('/'))
        {
            Transform next = current.Find(name);
            if (next == null)
            {
                next = new GameObject(name).transform;
                next.SetParent(current, false);
            }
            current = next;
        }
        return current.gameObject;
    }

    public static void RunCommand(string line)
    {
        string[] parts = line.Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return;
        }
        string argument = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "frames":
                int count;
                RunFrames(int.TryParse(argument, out count) ? count : 1);
                break;
            case "key":
                KeyCode key;
                if (!Enum.TryParse(argument, true, out key))
                {
                    Console.Out.WriteLine("unknown key: " + argument);
                    break;
                }
                Input.HostPressKey(key);
                RunFrames(2);
                break;
            case "click":
                GameObject target = GameObject.Find(argument);
                if (target == null)
                {
                    Console.Out.WriteLine("not found: " + argument);
                    break;
                }
                if (!EventSystem.HostClick(target))
                {
                    Console.Out.WriteLine("nothing to click at: " + argument);
                }
                RunFrames(1);
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Console.Out.WriteLine("unknown command: " + line);
                break;
        }
    }

    private static void RunFrames(int count)
    {
        for (int i = 0; i < count && !PlayerLoop.quitRequested; i++)
        {
            PlayerLoop.RunFrame();
            System.Threading.Thread.Sleep(FrameMilliseconds);
        }
    }
}
