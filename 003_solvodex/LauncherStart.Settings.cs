// The launcher's start, settings part: the settings bar on the home page (SettingsList and its SettingEntry buttons,
// each named for the window it opens), the window templates they open (Wi-Fi with its password prompt, Bluetooth,
// controller pairing, volume, brightness), the view calibrator's fields and the controller tutorial. Host commands:
//   wifi SSID CAPS RSSI [KEY]  a Wi-Fi network comes in range: capabilities as "[WPA2-PSK-CCMP]", signal in dBm, and
//                              its key (none for an open network)
//   bluetooth NAME ADDR        a Bluetooth device comes in range (a controller is named "garvovel")
//   volume up|down             the device's volume key is pressed
//   memory MB                  what the next storage clean frees
//   tutorial                   opens the controller tutorial, as its opener would (nothing in the launcher opens it)
//   touchpad down|move|up X Y  a finger goes down on, moves on or leaves the headset's touchpad at X Y (pixels)
//   fota VERSION FORCED NOTES  a firmware release is available (FORCED 1: it must be installed); NOTES are its lines,
//                              separated by "|"
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using solvodex;

public static partial class LauncherStart
{
    [DllImport("almevel_unity")]
    private static extern void StandIn_AddWifiNetwork(string ssid, string capabilities, int rssi, string key);

    [DllImport("almevel_unity")]
    private static extern void StandIn_AddBluetoothDevice(string name, string addr, int state);

    [DllImport("almevel_unity")]
    private static extern void StandIn_VolumeKey(int direction);

    [DllImport("almevel_unity")]
    private static extern void StandIn_SetCleanableMemory(int megabytes);

    [DllImport("almevel_unity")]
    private static extern void StandIn_SetRelease(string version, string notes, int forced);

    private static GameObject _controllerTutorial;

    static partial void BuildSettings(GameObject[] scene)
    {
        GameObject ui = scene[0];
        GameObject menu = scene[2];
        GameObject templates = scene[3];
        Font font = Resources.Load("font/SourceHanSansCN-Regular") as Font;

        // View calibration: after a recentre the launcher takes the pitch of the head's anchor; the gaze cursor is
        // hidden while the indicator shows.
        VRViewCalibrator calibrator = ui.GetComponentInChildren<VRViewCalibrator>(true);
        calibrator.ViewReference = ui.transform.Find("SolvodexCameraRig/TrackingSpace/CenterEyeAnchor");
        calibrator.Cursor = ui.GetComponentInChildren<GazeCursor>(true);
        calibrator.IndicatorTex = new Texture2D(2, 2);

        // The bar sits two levels below its page: closing favourites or history shows that page again. Calibrate
        // is found by name below the list, the download count's mark at Right/Mark, beside the download entry.
        GameObject list = Panel(Panel(menu, "Home/SettingsBar", 1200, 120), "SettingsList", 1200, 120);
        foreach (string entry in new string[] { "CalibrateEntry", "WifiScrollEntry", "BTScrollEntry", "SolvodexControllerScrollEntry", "VolumeEntry", "BrightnessEntry", "CleanEntry" })
        {
            Panel(list, entry, 120, 120).AddComponent<SettingEntry>().textures = BlankTextures(2);
        }
        GameObject right = Panel(list, "Right", 360, 120);
        foreach (string entry in new string[] { "DownloadScrollEntry", "FavoriteEntry", "HistoryEntry" })
        {
            Panel(right, entry, 120, 120).AddComponent<SettingEntry>().textures = BlankTextures(2);
        }
        Panel(right, "Mark", 40, 40).AddComponent<SolvodexUISimpleButton>();

        // A window's name up to "Window", with "Entry", is the name of the entry that opens it.
        SettingsList settings = list.AddComponent<SettingsList>();
        settings.volumeWindow = Panel(templates, "VolumeWindow", 600, 300);
        settings.volumeWindow.AddComponent<VolumeWindow>();
        settings.brightnessWindow = Panel(templates, "BrightnessWindow", 600, 300);
        settings.brightnessWindow.AddComponent<BrightnessWindow>();
        settings.wifiWindow = BuildWifiWindow(templates, font);
        settings.btWindow = BuildBluetoothWindow(templates);
        settings.solvodexControllerWindow = BuildControllerPairingWindow(templates);
        Transform favorites = templates.transform.Find("FavoriteHistoryWindow");
        settings.favoriteWindow = favorites != null ? favorites.gameObject : null;
        settings.historyWindow = settings.favoriteWindow;
        Transform downloads = templates.transform.Find("DownloadScrollWindow");
        settings.cacheWindow = downloads != null ? downloads.gameObject : null;

        _controllerTutorial = BuildControllerTutorial(templates);
    }

    // The Wi-Fi window: the switch, the list of networks and its pager, the password prompt with its keyboard, and
    // the yes/no popup for a saved network.
    private static GameObject BuildWifiWindow(GameObject templates, Font font)
    {
        GameObject window = Panel(templates, "WifiScrollWindow", 1000, 800);
        Panel(window, "nodata", 300, 200).AddComponent<SolvodexUIRawImage>();
        Panel(window, "SwitchOffButton", 160, 60).AddComponent<SolvodexUISimpleButton>();
        Panel(window, "SwitchOnButton", 160, 60).AddComponent<SolvodexUISimpleButton>();
        PageTurnPanel(window, 1000);

        GameObject prompt = Panel(templates, "InputPSWWindow", 1200, 900);
        Panel(prompt, "BG/TextLabel", 600, 60).AddComponent<Text>();
        Panel(prompt, "BG/TextErr", 600, 60).AddComponent<Text>().gameObject.SetActive(false);
        Panel(prompt, "BG/InputPanel", 600, 80).AddComponent<SolvodexUISimpleButton>();
        Panel(prompt, "BG/ButtonOK", 200, 80).AddComponent<SolvodexUISimpleButton>();
        BuildOnScreenKeyboard(prompt, templates, font).AutoClose = true;
        prompt.AddComponent<InputPSWWindow>();

        GameObject confirm = YesNoTemplate(templates, "WifiConfirmPopup", 500);

        WifiScrollControl control = window.AddComponent<WifiScrollControl>();
        control.myScroller = Panel(window, "Scroller", 1000, 600).AddComponent<EnhancedScroller>();
        control.cellviewPrefab = Panel(templates, "WifiSettingItem", 1000, 120).AddComponent<WifiSettingItem>();
        control.InputPSWWindow_Prefab = prompt;
        control.ConfirmWindow_Prefab = confirm;
        return window;
    }

    private static GameObject BuildBluetoothWindow(GameObject templates)
    {
        GameObject window = Panel(templates, "BTScrollWindow", 1000, 800);
        Panel(window, "TextTitle", 600, 60).AddComponent<Text>();
        Panel(window, "nodata", 300, 200).AddComponent<SolvodexUIRawImage>();
        Panel(window, "SwitchOffButton", 160, 60).AddComponent<SolvodexUISimpleButton>();
        Panel(window, "SwitchOnButton", 160, 60).AddComponent<SolvodexUISimpleButton>();
        PageTurnPanel(window, 1000);
        BTScrollControl control = window.AddComponent<BTScrollControl>();
        control.myScroller = Panel(window, "Scroller", 1000, 600).AddComponent<EnhancedScroller>();
        control.cellviewPrefab = Panel(templates, "BTSettingItem", 1000, 120).AddComponent<BTSettingItem>();
        return window;
    }

    // Controller pairing: the notice shown while Bluetooth is off, the picture shown while nothing is found, and the
    // list; a row's unpair button waits off to the right (x 420) until the row is clicked.
    private static GameObject BuildControllerPairingWindow(GameObject templates)
    {
        GameObject window = Panel(templates, "SolvodexControllerScrollWindow", 1000, 800);
        Panel(window, "NoticeBTOff", 600, 100);
        Panel(window, "LoadingPic", 100, 100);
        PageTurnPanel(window, 1000);
        SolvodexControllerItem cell = Panel(templates, "SolvodexControllerItem", 1000, 136).AddComponent<SolvodexControllerItem>();
        cell._connectingPic = Panel(cell.gameObject, "ConnectingPic", 60, 60);
        cell._connectingPic.SetActive(false);
        cell._unpairButton = Panel(cell.gameObject, "UnpairButton", 160, 80);
        cell._unpairButton.AddComponent<SolvodexUISimpleButton>();
        cell._unpairButton.transform.localPosition = new Vector3(420, 0, 0);
        cell._unpairButton.SetActive(false);
        SolvodexControllerScroll control = window.AddComponent<SolvodexControllerScroll>();
        control.myScroller = Panel(window, "Scroller", 1000, 680).AddComponent<EnhancedScroller>();
        control.cellviewPrefab = cell;
        return window;
    }

    // The controller tutorial and its pages, shown one after another in front of the launcher: a press of any key,
    // the trigger on the sun, swipes left and right, swipes up and down, the home key's recentre, and the end.
    private static GameObject BuildControllerTutorial(GameObject templates)
    {
        // It is drawn over the launcher, and its pages' skip buttons sit in a corner.
        GameObject tutorial = Panel(templates, "SolvodexControllerTutorial", 1920, 1080);
        tutorial.AddComponent<Canvas>().sortingOrder = 1;
        tutorial.AddComponent<SolvodexUIRaycaster>();
        tutorial.AddComponent<garvovel.GarvovelPointerGraphicRaycaster>();

        GameObject anyKey = Panel(templates, "ControllerTutorial", 1920, 1080);
        anyKey.AddComponent<ControllerTutorial>().skip = SettingsButton(anyKey, "Skip");

        GameObject trigger = Panel(templates, "ControllerTutorial_Trigger", 1920, 1080);
        GameObject sun = Panel(trigger, "Panel/Sun", 200, 200);
        ScaleChange pulse = sun.AddComponent<ScaleChange>();
        pulse.speed = 0.5f;
        pulse.minRate = 0.9f;
        pulse.maxRate = 1.1f;
        ControllerTutorial_Trigger triggerPage = trigger.AddComponent<ControllerTutorial_Trigger>();
        triggerPage.sun = sun.AddComponent<SolvodexUISimpleButton>();
        triggerPage.skip = SettingsButton(trigger, "Skip");

        GameObject leftRight = SettingsSwipePage(templates, "ControllerTutorial_TouchLR");
        ControllerTutorial_TouchLR leftRightPage = leftRight.AddComponent<ControllerTutorial_TouchLR>();
        leftRightPage.fish = leftRight.transform.Find("Panel/Fish").gameObject;
        leftRightPage.speed = 200;
        leftRightPage.skip = SettingsButton(leftRight, "Skip");

        GameObject upDown = SettingsSwipePage(templates, "ControllerTutorial_TouchBT");
        ControllerTutorial_TouchBT upDownPage = upDown.AddComponent<ControllerTutorial_TouchBT>();
        upDownPage.fish = upDown.transform.Find("Panel/Fish").gameObject;
        upDownPage.speed = 200;
        upDownPage.skip = SettingsButton(upDown, "Skip");

        GameObject home = Panel(templates, "ControllerTutorial_Button", 1920, 1080);
        ControllerTutorial_Button homePage = home.AddComponent<ControllerTutorial_Button>();
        homePage.homeButton = true;
        homePage.calibrationMark = Panel(home, "CalibrationMark", 200, 200);
        homePage.skip = SettingsButton(home, "Skip");

        GameObject finish = Panel(templates, "ControllerTutorial_Finish", 1920, 1080);
        finish.AddComponent<ControllerTutorial_Finish>().replay = SettingsButton(finish, "Replay");

        tutorial.AddComponent<SolvodexControllerTutorial>().controllerTutorials = new GameObject[] { anyKey, trigger, leftRight, upDown, home, finish };
        foreach (GameObject page in tutorial.GetComponent<SolvodexControllerTutorial>().controllerTutorials)
        {
            Transform button = page.transform.Find("Skip") ?? page.transform.Find("Replay");
            button.localPosition = new Vector3(800, -440, 0);
        }
        return tutorial;
    }

    // A swipe page: the fish that swims as the finger swipes, and the texts before and after the first swipe (both
    // shown at first: the page finds its texts among the shown objects).
    private static GameObject SettingsSwipePage(GameObject templates, string name)
    {
        GameObject page = Panel(templates, name, 1920, 1080);
        Panel(page, "Panel/Fish", 120, 80).AddComponent<SolvodexUIRawImage>();
        Panel(page, "Panel/Text1", 600, 60).AddComponent<SolvodexUIText>();
        Panel(page, "Panel/Text2", 600, 60).AddComponent<SolvodexUIText>();
        return page;
    }

    private static SolvodexUISimpleButton SettingsButton(GameObject parent, string name)
    {
        return Panel(parent, name, 160, 60).AddComponent<SolvodexUISimpleButton>();
    }

    static partial void RunSettingsCommand(string command, string argument, ref bool handled)
    {
        string[] values = argument.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (command)
        {
            case "wifi":
                int rssi;
                if (values.Length < 3 || !int.TryParse(values[2], out rssi))
                {
                    Console.Out.WriteLine("usage: wifi SSID CAPS RSSI [KEY]");
                    break;
                }
                StandIn_AddWifiNetwork(values[0], values[1], rssi, values.Length > 3 ? values[3] : "");
                break;
            case "bluetooth":
                if (values.Length != 2)
                {
                    Console.Out.WriteLine("usage: bluetooth NAME ADDR");
                    break;
                }
                StandIn_AddBluetoothDevice(values[0], values[1], (int)BluetoothActions.STATE_DISCONNECTED);
                break;
            case "volume":
                StandIn_VolumeKey(argument == "down" ? -1 : 1);
                break;
            case "memory":
                int megabytes;
                if (!int.TryParse(argument, out megabytes))
                {
                    Console.Out.WriteLine("usage: memory MB");
                    break;
                }
                StandIn_SetCleanableMemory(megabytes);
                break;
            case "touchpad":
                int phase = Array.IndexOf(new string[] { "down", "move", "up" }, values.Length == 3 ? values[0] : "");
                float x, y;
                if (phase < 0 || !float.TryParse(values[1], out x) || !float.TryParse(values[2], out y))
                {
                    Console.Out.WriteLine("usage: touchpad down|move|up X Y");
                    break;
                }
                Input.HostTouch(new TouchPhase[] { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended }[phase], new Vector2(x, y));
                break;
            case "fota":
                string[] release = argument.Split(new char[] { ' ' }, 3);
                int forced;
                if (release.Length < 2 || !int.TryParse(release[1], out forced))
                {
                    Console.Out.WriteLine("usage: fota VERSION FORCED NOTES");
                    break;
                }
                StandIn_SetRelease(release[0], release.Length > 2 ? release[2].Replace('|', '\n') : "", forced);
                break;
            case "tutorial":
                UnityEngine.Object.Instantiate(_controllerTutorial, GameObject.Find("UI/ViewCalibrator/LauncherApp").transform, false);
                break;
            default:
                return;
        }
        handled = true;
        RunFrames(1);
    }
}
