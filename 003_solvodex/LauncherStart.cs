// The launcher's start: it does the host's part. It builds the main scene's root objects that the code finds by
// name, adds the project's components to them, runs the player loop and reads host input from standard input:
//   frames N   run N frames (60 a second)
//   key K      press the key K (a UnityEngine.KeyCode name, e.g. Escape) and run the two frames it is seen in
//   click PATH click the active object at PATH (as GameObject.Find takes it) and run one frame
//   battery L S P  the device reports battery level L, status S (2 charging) and plugged P
//   quit       end the program (so does the end of input, and Application.Quit)
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.EventSystems;

public static partial class LauncherStart
{
    private const int FrameMilliseconds = 1000 / 60;

    // The device stand-in's host side: the device's state changes as a run says.
    [DllImport("almevel_unity")]
    private static extern void StandIn_SetBattery(int level, int status, int plugged);

    [DllImport("almevel_unity")]
    private static extern void StandIn_SetDataFolder(string folder);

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
        // The host ends the process with the loop, as the engine does, worker threads of the launcher included.
        Environment.Exit(0);
    }

    // The main scene as the code looks it up (GameObject.Find, Transform.Find, FindObjectOfType and the singletons),
    // with the objects and templates its components' fields would hold. As a scene loads, the objects are built
    // inactive with their fields set, then woken up together.
    public static GameObject BuildMainScene()
    {
        // The device keeps its state across starts in the launcher's data folder.
        StandIn_SetDataFolder(Application.persistentDataPath);
        GameObject services = new GameObject("Services");
        GameObject eventSystem = new GameObject("EventSystem");
        GameObject ui = new GameObject("UI");
        GameObject templates = new GameObject("Templates");
        foreach (GameObject root in new GameObject[] { eventSystem, ui, services, templates })
        {
            root.SetActive(false);
        }
        eventSystem.AddComponent<EventSystem>();
        eventSystem.AddComponent<solvodex.SolvodexPointerInputModule>();

        GameObject rig = Child(ui, "SolvodexCameraRig");
        GameObject eye = Child(rig, "TrackingSpace/CenterEyeAnchor");
        Camera camera = eye.AddComponent<Camera>();
        // The handheld controller's pointer, whose ray the controller's input module casts.
        eventSystem.AddComponent<garvovel.GarvovelPointerInputModule>().Pointer = Child(rig, "TrackingSpace/Controller").transform;
        // The launcher's canvas stands in front of the eye.
        GameObject launcher = Panel(Child(ui, "ViewCalibrator"), "LauncherApp", 1920, 1080);
        launcher.transform.localPosition = new Vector3(0, 0, 1000);
        GameObject menu = Panel(launcher, "MenuLayer", 1920, 1080);
        GameObject home = Panel(menu, "Home", 1920, 1080);
        foreach (string page in new string[] { "Video", "Activation", "UserManager", "Search" })
        {
            Panel(menu, page, 1920, 1080).SetActive(false);
        }
        Panel(menu.transform.Find("Video").gameObject, "ListWindow/SearchEntry", 120, 60);
        for (int i = 1; i <= 3; i++)
        {
            GameObject handle = Panel(home, "Cover#" + i + "Handle", 400, 300);
            Panel(handle, "Cover#" + i, 400, 300).AddComponent<Cover>();
            Panel(handle, "Effect", 400, 300).AddComponent<solvodex.SolvodexUIRawImage>();
            handle.AddComponent<CoverHandle>();
        }
        Panel(home, "Cover#Fota", 200, 150).AddComponent<StaticCover>();
        Panel(home, "Cover#Tutorial", 200, 150).AddComponent<StaticCover>();

        ui.AddComponent<solvodex.InputAdaptor>();
        ui.AddComponent<InputMessageCenter>();
        rig.AddComponent<solvodex.SolvodexCameraRig>();
        rig.AddComponent<solvodex.GazeCursor>();
        ui.transform.Find("ViewCalibrator").gameObject.AddComponent<VRViewCalibrator>();
        launcher.AddComponent<Canvas>().worldCamera = camera;
        launcher.AddComponent<solvodex.SolvodexUIRaycaster>().RayEmitter = eye;
        launcher.AddComponent<garvovel.GarvovelPointerGraphicRaycaster>();
        launcher.AddComponent<solvodex.SolvodexUISlateBatch>();
        launcher.AddComponent<LauncherApp>();
        PopupManager popups = launcher.AddComponent<PopupManager>();
        popups.CenterAnchor = eye.transform;
        Assign(popups, "_anchor", menu.transform);
        GameObject statusBar = Panel(launcher, "StatusBar", 300, 80);
        statusBar.AddComponent<SystemCenterUI>();
        statusBar.AddComponent<SystemCenter>();
        home.AddComponent<HomeTypeWindow>().PopTips = Panel(templates, "PopTips", 600, 200);
        GiveFont(templates.transform.Find("PopTips").gameObject.AddComponent<PopupTips>(), Resources.Load("font/SourceHanSansCN-Regular") as Font, 24);
        BuildHomePopups(home.GetComponent<HomeTypeWindow>(), templates);

        GameObject[] scene = { ui, launcher, menu, templates };
        BuildStore(scene);
        BuildDownloads(scene);
        BuildAccount(scene);
        BuildSettings(scene);
        BuildCinema(scene);
        BuildSdk(scene);

        services.AddComponent<ResourceManager>();
        services.AddComponent<SceneTransition>();
        SceneLoader loader = services.AddComponent<SceneLoader>();
        loader.RayEmitter = eye.transform;
        loader.MainUITransform = ui.transform;
        loader.ObjectsToHide = new GameObject[] { ui.transform.Find("ViewCalibrator").gameObject };
        services.AddComponent<TransitionManager>().cameras = new Camera[] { camera };

        eventSystem.SetActive(true);
        services.SetActive(true);
        ui.SetActive(true);
        return ui;
    }

    // The home page's popups: the tutorial's cards with their arrows, and the firmware update's prompt; and the
    // notice that the engine's resources hold as a prefab.
    private static void BuildHomePopups(HomeTypeWindow home, GameObject templates)
    {
        Font font = Resources.Load("font/SourceHanSansCN-Regular") as Font;
        GameObject tutorial = Panel(templates, "TutorialWindow", 1200, 800);
        foreach (string name in new string[] { "Pre", "Next", "Reminder" })
        {
            StoreSlate<solvodex.SolvodexUISimpleButton>(tutorial, name, 120, 60, font);
        }
        tutorial.transform.Find("Reminder").GetComponent<solvodex.SolvodexUISimpleButton>().enabled = false;
        Panel(tutorial, "TutorialBoard", 1000, 600).AddComponent<TutorialBoard>();
        home.TutorialWindow = tutorial;
        tutorial.AddComponent<TutorialWindow>();

        GameObject fota = Panel(templates, "FotaPopupWindow", 1000, 700);
        Panel(fota, "TextTitle", 800, 80).AddComponent<UnityEngine.UI.Text>();
        foreach (string name in new string[] { "Upgrade", "Cancel", "UpgradeForce" })
        {
            StoreSlate<solvodex.SolvodexUISimpleButton>(fota, name, 200, 80, font);
        }
        for (int i = 1; i <= 5; i++)
        {
            StoreSlate<ChangeListItem>(fota, "ChangeListItem#" + i, 800, 60, font);
        }
        PageTurnPanel(fota, 1000);
        home.fotaUpdateWindow = fota;
        fota.AddComponent<FotaPopupWindow>();

        Notification notice = Child(templates, "Notification").AddComponent<Notification>();
        notice._background = new Texture2D(2, 2);
        notice.sizeX = 600;
        notice.sizeY = 100;
        notice.Font = font;
        notice.FontSize = 32;
        Resources.HostAdd("prefab/Notification", notice.gameObject);
    }

    // Each part of the launcher adds its pages, components and templates to the scene (ui, launcher, menu layer,
    // templates) in its own file, LauncherStart.<Part>.cs, and may answer host commands of its own.
    static partial void BuildStore(GameObject[] scene);
    static partial void BuildDownloads(GameObject[] scene);
    static partial void BuildAccount(GameObject[] scene);
    static partial void BuildSettings(GameObject[] scene);
    static partial void BuildCinema(GameObject[] scene);
    static partial void BuildSdk(GameObject[] scene);
    static partial void RunStoreCommand(string command, string argument, ref bool handled);
    static partial void RunDownloadsCommand(string command, string argument, ref bool handled);
    static partial void RunAccountCommand(string command, string argument, ref bool handled);
    static partial void RunSettingsCommand(string command, string argument, ref bool handled);
    static partial void RunCinemaCommand(string command, string argument, ref bool handled);
    static partial void RunSdkCommand(string command, string argument, ref bool handled);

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

    // A child laid out as UI: a rect of the given size.
    internal static GameObject Panel(GameObject parent, string path, float width, float height)
    {
        GameObject panel = Child(parent, path);
        panel.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        return panel;
    }

    // Looks the scene gives a widget; the art is not in the tree, so each is a blank texture.
    internal static Texture[] BlankTextures(int count)
    {
        Texture[] textures = new Texture[count];
        for (int i = 0; i < count; i++)
        {
            textures[i] = new Texture2D(2, 2);
        }
        return textures;
    }

    // A yes/no popup template with the two buttons PopupYesNo finds.
    internal static GameObject YesNoTemplate(GameObject templates, string name, float height)
    {
        GameObject popup = Panel(templates, name, 800, height);
        Panel(popup, "yes", 200, 80).AddComponent<solvodex.SolvodexUISimpleButton>();
        Panel(popup, "no", 200, 80).AddComponent<solvodex.SolvodexUISimpleButton>();
        popup.AddComponent<PopupYesNo>();
        return popup;
    }

    // The page arrows of a list window, as PageTurn finds them.
    internal static void PageTurnPanel(GameObject window, float width)
    {
        GameObject pager = Panel(window, "PageTurn", width, 60);
        Panel(pager, "Prev", 60, 60).AddComponent<solvodex.SolvodexUISimpleButton>();
        Panel(pager, "Next", 60, 60).AddComponent<solvodex.SolvodexUISimpleButton>();
        pager.AddComponent<PageTurn>();
    }

    // The font the scene gives the text layers that the code measures, in the component and in the serializable
    // parts it keeps.
    internal static T GiveFont<T>(T owner, Font font, int size)
    {
        for (Type type = owner.GetType(); type != null && type.Assembly != typeof(Component).Assembly; type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                object value = field.GetValue(owner);
                solvodex.SolvodexUISlate.TextLayer text = value as solvodex.SolvodexUISlate.TextLayer;
                if (text != null)
                {
                    text.Font = font;
                    text.FontSize = size;
                }
                else if (value != null && field.FieldType.IsNested && field.FieldType.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate))
                {
                    GiveFont(value, font, size);
                }
            }
        }
        return owner;
    }

    // Sets a field the scene would have set in the editor, private ones too.
    internal static void Assign(Component component, string field, object value)
    {
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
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
            case "battery":
                string[] values = argument.Split(' ');
                int level, status, plugged;
                if (values.Length != 3 || !int.TryParse(values[0], out level) || !int.TryParse(values[1], out status) || !int.TryParse(values[2], out plugged))
                {
                    Console.Out.WriteLine("usage: battery LEVEL STATUS PLUGGED");
                    break;
                }
                StandIn_SetBattery(level, status, plugged);
                RunFrames(1);
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                bool handled = false;
                RunStoreCommand(parts[0], argument, ref handled);
                RunDownloadsCommand(parts[0], argument, ref handled);
                RunAccountCommand(parts[0], argument, ref handled);
                RunSettingsCommand(parts[0], argument, ref handled);
                RunCinemaCommand(parts[0], argument, ref handled);
                RunSdkCommand(parts[0], argument, ref handled);
                if (!handled)
                {
                    Console.Out.WriteLine("unknown command: " + line);
                }
                break;
        }
    }

    internal static void RunFrames(int count)
    {
        for (int i = 0; i < count && !PlayerLoop.quitRequested; i++)
        {
            PlayerLoop.RunFrame();
            System.Threading.Thread.Sleep(FrameMilliseconds);
        }
    }
}
