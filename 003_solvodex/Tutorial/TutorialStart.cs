// The controller tutorial's start: it does the host's part. SteamVR (its stand-in) starts with a headset and two
// controllers; the scene's objects that App, its pages and the controllers use are built, App is added, the player
// loop runs, and host input from standard input becomes controller input:
//   frames N                 run N frames (60 a second)
//   point SIDE PATH|none     aim the left or right controller's laser pointer at the active object at PATH, or at nothing
//   trigger SIDE             click the trigger of the left or right controller
//   pad SIDE X Y|off         rest a finger on the controller's touchpad at X Y (each -1 to 1), or lift it
//   mode SIDE default|speed  switch the controller's power-button mode
//   connect SIDE on|off      the controller connects or disconnects
//   key K                    press the key K (a UnityEngine.KeyCode name) and run the two frames it is seen in
//   show PATH                print the active objects at and below PATH, with the text of each Text
//   quit                     end the program (so does the end of input)
// The language is the program's first argument, -cn or -en, as App reads it.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;

public static class TutorialStart
{
    private const int FrameMilliseconds = 1000 / 60;
    private const uint HeadsetIndex = 0;
    private const uint LeftIndex = 1;
    private const uint RightIndex = 2;
    private const ETrackedDeviceProperty PowerModeProperty = ETrackedDeviceProperty.Prop_VendorSpecific_Reserved_Start + 1;

    public static void Main(string[] args)
    {
        BuildScene();
        PlayerLoop.RunFrame();
        string line;
        while (!PlayerLoop.quitRequested && (line = Console.ReadLine()) != null)
        {
            RunCommand(line.Trim());
        }
        Console.Out.WriteLine("quit");
    }

    // The tutorial's scene: App on the root with the controllers below it, the headset, and the UI. As a scene
    // loads, the objects are built inactive with their fields set, then woken up together.
    public static App BuildScene()
    {
        OpenVR.HostRestart();
        OpenVR.System.HostSetConnected(HeadsetIndex, true);
        ConnectController(LeftIndex, ETrackedControllerRole.LeftHand);
        ConnectController(RightIndex, ETrackedControllerRole.RightHand);

        GameObject root = new GameObject("Tutorial");
        root.SetActive(false);
        GameObject head = Child(root, "Head");
        head.AddComponent<Camera>();
        Transition transition = head.AddComponent<Transition>();
        PolarisController left = BuildController(root, "LeftController", ETrackedControllerRole.LeftHand, head.transform);
        PolarisController right = BuildController(root, "RightController", ETrackedControllerRole.RightHand, head.transform);

        GameObject ui = Child(root, "UI");
        string[] pageNames = { "1", "2", "3", "4", "5_1", "5_1_0", "5_2", "5_3", "5_4", "6", "7_1", "7_2", "8", "9" };
        GameObject[] pages = new GameObject[pageNames.Length];
        for (int i = 0; i < pages.Length; ++i)
        {
            pages[i] = Child(ui, "Guide/" + pageNames[i]);
            pages[i].SetActive(false);
        }
        UI_Guide guide = ui.transform.Find("Guide").gameObject.AddComponent<UI_Guide>();
        guide._pages = pages;
        GameObject popupPage = Child(ui, "Popup/Page_5_1");
        Button(popupPage, "Button");
        popupPage.SetActive(false);
        UI_Popup popup = ui.transform.Find("Popup").gameObject.AddComponent<UI_Popup>();
        popup._pages = new GameObject[] { popupPage };
        UI_Button prev = Button(ui, "Prev");
        UI_Button next = Button(ui, "Next");
        // The last page's buttons, shown by that page.
        foreach (string name in new string[] { "Replay", "Exit" })
        {
            Child(Button(ui, name).gameObject, "Text").AddComponent<Text>().text = PolarisString.GetString(name);
            ui.transform.Find(name).gameObject.SetActive(false);
        }
        Child(ui, "PadIndicator").AddComponent<PadIndicator_5>();

        App app = root.AddComponent<App>();
        app._transition = transition;
        app._guide = guide;
        app._popup = popup;
        app._prevBtn = prev;
        app._nextBtn = next;
        app._uiRoot = ui.transform;
        app._LeftControllerModel = left;
        app._RightControllerModel = right;
        root.AddComponent<TutorialDebug>();

        root.SetActive(true);
        return app;
    }

    private static void ConnectController(uint index, ETrackedControllerRole role)
    {
        OpenVR.System.HostSetConnected(index, true);
        OpenVR.System.HostSetProperty(index, ETrackedDeviceProperty.Prop_ControllerRoleHint_Int32, (ulong)role);
        OpenVR.System.HostSetProperty(index, PowerModeProperty, 0);
    }

    // A controller as the scene holds it: the SteamVR components, the model's parts, the step indicators (the stick
    // steps' one with its arrow and tip) and the power-button state panel.
    private static PolarisController BuildController(GameObject root, string name, ETrackedControllerRole role, Transform head)
    {
        GameObject controller = Child(root, name);
        controller.AddComponent<SteamVR_TrackedObject>();
        controller.AddComponent<SteamVR_TrackedController>();
        controller.AddComponent<SteamVR_LaserPointer>();

        Type componentsType = typeof(PolarisController).GetNestedType("Components", BindingFlags.NonPublic);
        Type partType = componentsType.GetNestedType("Part");
        object parts = Activator.CreateInstance(componentsType, true);
        Material highlight = new Material(Shader.Find("Standard"));
        foreach (string partName in new string[] { "_body", "_trigger", "_stick", "_B", "_A", "_home", "_Lgrip", "_Rgrip" })
        {
            object part = Activator.CreateInstance(partType, true);
            MeshRenderer renderer = Child(controller, "Model/" + partName.Substring(1)).AddComponent<MeshRenderer>();
            renderer.material = new Material(Shader.Find("Standard"));
            Assign(part, "_renderer", renderer);
            Assign(part, "_highlightMaterial", highlight);
            Assign(parts, partName, part);
        }

        object indicators = Activator.CreateInstance(typeof(PolarisController).GetNestedType("Indicators", BindingFlags.NonPublic), true);
        foreach (string id in new string[] { "2", "3", "4", "5", "6", "7", "7_2", "8", "9", "not_connected" })
        {
            GameObject indicator = Child(controller, "Indicators/" + id);
            indicator.SetActive(false);
            Assign(indicators, "_indicator_" + id, indicator);
        }
        GameObject stickIndicator = controller.transform.Find("Indicators/5").gameObject;
        Child(stickIndicator, "Arrow").AddComponent<RawImage>();
        Child(stickIndicator, "Tip").AddComponent<Text>();

        ControllerStates states = Child(controller, "States").AddComponent<ControllerStates>();
        states._state_pbm_ui = Child(controller, "States/PBM");
        states._state_pbm_ui.SetActive(false);
        Child(states._state_pbm_ui, "Image").AddComponent<RawImage>();

        PolarisController polaris = controller.AddComponent<PolarisController>();
        polaris.role = role;
        polaris.HMDTransform = head;
        polaris._ctrlStates = states;
        Assign(polaris, "_parts", parts);
        Assign(polaris, "_indicators", indicators);
        return polaris;
    }

    private static UI_Button Button(GameObject parent, string name)
    {
        GameObject button = Child(parent, name);
        button.AddComponent<RawImage>();
        UI_Button result = button.AddComponent<UI_Button>();
        button.AddComponent<PolarisButtonImages>();
        return result;
    }

    // Finds or creates the child at the given path of names below the parent.
    private static GameObject Child(GameObject parent, string path)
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

    // Sets a field the scene would have set in the editor, private ones too.
    private static void Assign(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    public static void RunCommand(string line)
    {
        string[] parts = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return;
        }
        uint index = parts.Length > 1 && parts[1] == "left" ? LeftIndex : RightIndex;
        bool sided = parts.Length > 1 && (parts[1] == "left" || parts[1] == "right");
        switch (parts[0])
        {
            case "frames":
                int count;
                RunFrames(parts.Length > 1 && int.TryParse(parts[1], out count) ? count : 1);
                return;
            case "key":
                KeyCode key;
                if (parts.Length < 2 || !Enum.TryParse(parts[1], true, out key))
                {
                    break;
                }
                Input.HostPressKey(key);
                RunFrames(2);
                return;
            case "show":
                GameObject shown = parts.Length > 1 ? GameObject.Find(parts[1]) : null;
                if (shown == null)
                {
                    Console.Out.WriteLine("not found: " + line);
                    return;
                }
                Show(shown.transform, parts[1]);
                return;
            case "quit":
                Application.Quit();
                return;
            case "point":
                if (!sided || parts.Length != 3)
                {
                    break;
                }
                GameObject target = parts[2] == "none" ? null : GameObject.Find(parts[2]);
                if (target == null && parts[2] != "none")
                {
                    Console.Out.WriteLine("not found: " + parts[2]);
                    return;
                }
                string controller = index == LeftIndex ? "Tutorial/LeftController" : "Tutorial/RightController";
                GameObject.Find(controller).GetComponent<SteamVR_LaserPointer>().HostPoint(target == null ? null : target.transform);
                RunFrames(1);
                return;
            case "trigger":
                if (!sided)
                {
                    break;
                }
                OpenVR.System.HostSetButton(index, EVRButtonId.k_EButton_SteamVR_Trigger, true);
                RunFrames(1);
                OpenVR.System.HostSetButton(index, EVRButtonId.k_EButton_SteamVR_Trigger, false);
                RunFrames(1);
                return;
            case "pad":
                float x;
                float y;
                if (sided && parts.Length == 3 && parts[2] == "off")
                {
                    OpenVR.System.HostTouchPad(index, false, 0f, 0f);
                }
                else if (sided && parts.Length == 4 && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    && float.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                {
                    OpenVR.System.HostTouchPad(index, true, x, y);
                }
                else
                {
                    break;
                }
                RunFrames(1);
                return;
            case "connect":
                if (!sided || parts.Length != 3 || (parts[2] != "on" && parts[2] != "off"))
                {
                    break;
                }
                OpenVR.System.HostSetConnected(index, parts[2] == "on");
                RunFrames(1);
                return;
            case "mode":
                if (!sided || parts.Length != 3 || (parts[2] != "default" && parts[2] != "speed"))
                {
                    break;
                }
                OpenVR.System.HostSetProperty(index, PowerModeProperty, parts[2] == "speed" ? 1ul : 0ul);
                RunFrames(1);
                return;
        }
        Console.Out.WriteLine("unknown command: " + line);
    }

    private static void Show(Transform transform, string path)
    {
        if (!transform.gameObject.activeInHierarchy)
        {
            return;
        }
        Text text = transform.GetComponent<Text>();
        Console.Out.WriteLine(text == null ? path : path + " \"" + text.text.Replace("\n", "\\n") + "\"");
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            Show(child, path + "/" + child.name);
        }
    }

    public static void RunFrames(int count)
    {
        for (int i = 0; i < count && !PlayerLoop.quitRequested; i++)
        {
            PlayerLoop.RunFrame();
            System.Threading.Thread.Sleep(FrameMilliseconds);
        }
    }
}
