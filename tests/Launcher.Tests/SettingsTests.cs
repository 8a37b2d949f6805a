/*
 * Checks the launcher's settings bar end to end against a device driven through the almevel_unity
 * StandIn_ entry points. Each test queues device events through those calls, clicks or sends host
 * commands, and pumps frames with Loop.RunUntil until the UI reflects the device. Rows in lists
 * are found by their data rather than by path. The constructor and Dispose clear the
 * ResourceManager singleton around each test, so every test builds its own main scene. The device
 * state is not cleared between tests.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using solvodex;
using UnityEngine;
using Xunit;

// The settings bar on the home page and the windows it opens, with the device reporting its changes as a device does.
// The device's state lives as long as the test run, so each test names its own network or device and turns the radio
// on from whatever state it finds.
public class SettingsTests : IDisposable
{
    /// <summary>
    /// Host click commands take a full hierarchy path, so each entry's name is appended to this
    /// prefix.
    /// </summary>
    private const string Bar = "UI/ViewCalibrator/LauncherApp/MenuLayer/Home/SettingsBar/SettingsList/";

    /// <summary>
    /// Adds a network that the device's scan then reports; key is the only password the network
    /// accepts, as the wrong-password test relies on.
    /// </summary>
    [DllImport("almevel_unity")]
    private static extern void StandIn_AddWifiNetwork(string ssid, string capabilities, int rssi, string key);

    /// <summary>
    /// The state is passed as a BluetoothActions constant cast to int.
    /// </summary>
    [DllImport("almevel_unity")]
    private static extern void StandIn_AddBluetoothDevice(string name, string addr, int state);

    /// <summary>
    /// A negative direction lowers the volume and a positive one raises it, as the volume test
    /// checks.
    /// </summary>
    [DllImport("almevel_unity")]
    private static extern void StandIn_VolumeKey(int direction);

    /// <summary>
    /// Sets the amount, in megabytes, that the next clean reports as freed.
    /// </summary>
    [DllImport("almevel_unity")]
    private static extern void StandIn_SetCleanableMemory(int megabytes);

    public SettingsTests()
    {
        // Drops the cached ResourceManager so the scene built next gets a new one, not the
        // previous test's.
        ResourceManager._instance = null;
        LauncherStart.BuildMainScene();
        // The launcher hands the device its callbacks in its first frames.
        PlayerLoop.RunFrames(2);
    }

    public void Dispose()
    {
        // The player loop is reset first, then the singleton is cleared, leaving nothing from this
        // test for the next constructor.
        PlayerLoop.Reset();
        ResourceManager._instance = null;
    }


    // Clicks the object as the host's click command does; list rows share one name, so they are not found by path.
    private static void Click(GameObject target)
    {
        // The test fails if HostClick returns false, instead of going on as if the click had
        // happened.
        Assert.True(UnityEngine.EventSystems.EventSystem.HostClick(target));
        // One frame lets the click's handlers apply their changes before the caller looks for the
        // next object.
        PlayerLoop.RunFrame();
    }

    private static void Click(Component window, string path)
    {
        // The path is relative to the window's own transform; a missing path makes Find return
        // null and the gameObject access throw.
        Click(window.transform.Find(path).gameObject);
    }

    // The active components of that type in the launcher's UI, its popups included.
    private static T[] Shown<T>() where T : Component
    {
        // Searching from the /UI root covers popups parented there; without includeInactive,
        // hidden rows and windows are left out.
        return GameObject.Find("/UI").GetComponentsInChildren<T>();
    }

    private static WifiSettingItem WifiRow(string ssid)
    {
        // Returns null until the scan has produced a row with that SSID, which is why callers wait
        // on it with Loop.RunUntil.
        return Shown<WifiSettingItem>().FirstOrDefault(row => row.WifiItemData.name == ssid);
    }

    // Opens the Wi-Fi window and turns Wi-Fi on, off first if it is on, as the user does with its switch.
    private static void OpenWifiTurnedOn()
    {
        // The host click opens the Wi-Fi window, which the next line then finds by type.
        LauncherStart.RunCommand("click " + Bar + "WifiScrollEntry");
        WifiScrollControl window = UnityEngine.Object.FindObjectOfType<WifiScrollControl>();
        // The radio state carries over from earlier tests, so it is read here rather than assumed.
        if (SolvodexJNI.IsWifiEnable())
        {
            // When Wi-Fi is on, the window shows SwitchOnButton, and clicking it turns Wi-Fi off.
            Click(window, "SwitchOnButton");
        }
        // With Wi-Fi now off in either case, this click turns it on, and the device starts a fresh
        // scan.
        Click(window, "SwitchOffButton");
    }

    // Clicks the network's row, types the password on the prompt's keyboard, a space with its Space key, and confirms it.
    private static void JoinWithPassword(string ssid, string password)
    {
        // Rows appear only after the scan reports the network, which may take several frames.
        Loop.RunUntil(() => WifiRow(ssid) != null);
        Click(WifiRow(ssid).gameObject);
        InputPSWWindow prompt = UnityEngine.Object.FindObjectOfType<InputPSWWindow>();
        // Clicking the input panel first sends the typed text to the prompt's field.
        Click(prompt, "BG/InputPanel");
        // "open sesame" splits into "open" and "sesame": type "open", click Space, type "sesame";
        // a password without spaces is one word and needs no Space click.
        string[] words = password.Split(' ');
        for (int i = 0; i < words.Length; i++)
        {
            if (i > 0)
            {
                Click(prompt, "Keyboard/SpecialKeys/Space");
            }
            // Spaces are entered only with the keyboard's Space key, so this command never
            // receives one.
            LauncherStart.RunCommand("type " + words[i]);
        }
        // Enter ends the typing and OK sends the join request, in that order.
        Click(prompt, "Keyboard/SpecialKeys/Enter");
        Click(prompt, "BG/ButtonOK");
    }

    [Fact]
    public void WifiTurnedOnAndANetworkJoinedWithThePasswordTypedOnTheKeyboard()
    {
        // The network needs the password "letmein"; the capabilities string marks it as secured.
        StandIn_AddWifiNetwork("HomeNet", "[WPA2-PSK-CCMP]", -60, "letmein");
        OpenWifiTurnedOn();
        Loop.RunUntil(() => WifiRow("HomeNet") != null);
        // Before joining, the row shows localized string 51409 and the secured-network icon for
        // these capabilities and this strength.
        Assert.Equal(LocalStrings.Instance().Get(51409), WifiRow("HomeNet").WifiItemData.state);
        Assert.Equal("windows/wifi/icon_wifi_sec_2", WifiRow("HomeNet").WifiItemData.icon);

        JoinWithPassword("HomeNet", "letmein");
        // The connected state (string 51107, also used by the Bluetooth test) arrives some frames
        // after OK, once the device reports the join.
        Loop.RunUntil(() => WifiRow("HomeNet").WifiItemData.state == LocalStrings.Instance().Get(51107));
        Assert.Equal(LocalStrings.Instance().Get(51107), WifiRow("HomeNet").WifiItemData.state);
        // The device's own connection status must agree with the row.
        Assert.Equal(1, SolvodexJNI.GetConnectStatus());
        Assert.True(SolvodexJNI.IsKeySaved("HomeNet"));
        // The prompt may close a frame or more after the join, so the test waits before asserting
        // it is gone.
        Loop.RunUntil(() => UnityEngine.Object.FindObjectOfType<InputPSWWindow>() == null);
        Assert.Null(UnityEngine.Object.FindObjectOfType<InputPSWWindow>());
    }

    [Fact]
    public void PasswordWithASpaceIsSentAsTypedAndJoinsItsNetwork()
    {
        StandIn_AddWifiNetwork("GardenNet", "[WPA2-PSK-CCMP]", -55, "open sesame");
        OpenWifiTurnedOn();

        JoinWithPassword("GardenNet", "open sesame");
        // RunUntil returns whether the condition was met, so a join that never happens fails here
        // rather than at a later lookup.
        Assert.True(Loop.RunUntil(() => WifiRow("GardenNet").WifiItemData.state == LocalStrings.Instance().Get(51107)));
        Assert.True(SolvodexJNI.IsKeySaved("GardenNet"));
    }

    [Fact]
    public void WrongPasswordIsRefusedByTheNetworkAndThePromptComesBackWithItsError()
    {
        StandIn_AddWifiNetwork("CafeNet", "[WPA2-PSK-CCMP]", -50, "espresso");
        OpenWifiTurnedOn();

        JoinWithPassword("CafeNet", "latte");
        // Only a prompt whose BG/TextErr is active counts; the prompt first opened for typing has
        // no error shown.
        Func<InputPSWWindow> reopened = () => Shown<InputPSWWindow>().FirstOrDefault(p => p.transform.Find("BG/TextErr").gameObject.activeSelf);
        Loop.RunUntil(() => reopened() != null);
        Assert.Equal(LocalStrings.Instance().Get(51425), reopened().transform.Find("BG/TextErr").GetComponent<UnityEngine.UI.Text>().text);
        // Exactly one prompt is shown: the returning prompt is not stacked on a second copy.
        Assert.Single(Shown<InputPSWWindow>());
        // After the refusal, the row shows the same state it had before the join and no key is
        // stored.
        Assert.Equal(LocalStrings.Instance().Get(51409), WifiRow("CafeNet").WifiItemData.state);
        Assert.False(SolvodexJNI.IsKeySaved("CafeNet"));
    }

    [Fact]
    public void BluetoothDeviceFoundByTheScanIsConnectedFromTheList()
    {
        LauncherStart.RunCommand("click " + Bar + "BTScrollEntry");
        BTScrollControl window = UnityEngine.Object.FindObjectOfType<BTScrollControl>();
        // Bluetooth is turned on only if it is off; unlike Wi-Fi it is not switched off first,
        // because an already-on radio is used as found.
        if (!SolvodexJNI.IsBluetoothEnable())
        {
            Click(window, "SwitchOffButton");
        }
        // The device is added after the radio is on so that the scan lists it.
        StandIn_AddBluetoothDevice("Speaker", "AA:BB:CC:DD:EE:01", (int)BluetoothActions.STATE_DISCONNECTED);
        // Rows are matched by address, and rows that have no BTItemData yet are skipped.
        Func<BTSettingItem> row = () => Shown<BTSettingItem>().FirstOrDefault(r => r.BTItemData != null && r.BTItemData.addr == "AA:BB:CC:DD:EE:01");
        Loop.RunUntil(() => row() != null);
        Assert.Equal("Speaker", row().BTItemData.name);
        // Before the click, the row shows localized string 51104.
        Assert.Equal(LocalStrings.Instance().Get(51104), row().BTItemData.state);

        // Clicking the row connects the device, and the state changes to 51107 a few frames later.
        Click(row().gameObject);
        Loop.RunUntil(() => row().BTItemData.state == LocalStrings.Instance().Get(51107));
        Assert.Equal(LocalStrings.Instance().Get(51107), row().BTItemData.state);
    }

    private static string ShownVolume(VolumeWindow window)
    {
        // Reads the private _VolumeText field by reflection. It also serves the brightness test,
        // which passes a BrightnessWindow as a VolumeWindow.
        FieldInfo text = typeof(VolumeWindow).GetField("_VolumeText", BindingFlags.Instance | BindingFlags.NonPublic);
        return ((SolvodexUISlate.TextLayer)text.GetValue(window)).Text;
    }

    [Fact]
    public void VolumeKeyOpensTheVolumeWindowAndTheNextKeyUpdatesIt()
    {
        // The first key press opens the window, so the test waits until it exists.
        StandIn_VolumeKey(-1);
        Loop.RunUntil(() => UnityEngine.Object.FindObjectOfType<VolumeWindow>() != null);
        VolumeWindow window = UnityEngine.Object.FindObjectOfType<VolumeWindow>();
        // The volume window counts as the only open popup.
        Assert.Equal(1, PopupManager.Instance.PopupCount);
        int before = int.Parse(ShownVolume(window));

        StandIn_VolumeKey(1);
        // The second key press changes the text in the window that is already open.
        Loop.RunUntil(() => ShownVolume(window) != before.ToString());
        int after = int.Parse(ShownVolume(window));
        // For example, a device volume of 0.4 is 60 on the 0 to 150 scale, and 60 * 100 / 150 = 40
        // is shown; the integer steps truncate.
        Assert.True(after > before);
        // The device's 0-150 volume, shown as a percent.
        Assert.Equal((int)(SolvodexJNI.GetSystemVolume() * 150) * 100 / 150, after);
        // The second key press reuses the window; no second popup opens.
        Assert.Single(Shown<VolumeWindow>());
        Assert.Equal(1, PopupManager.Instance.PopupCount);
    }

    // Whether the launcher's notice shows on the display: its overlay holds a layer of the compositor while shown.
    private static bool NoticeShown()
    {
        // "(Clone)" is the suffix Unity adds to a copy made by Instantiate.
        GameObject notice = GameObject.Find("Notification(Clone)");
        // A missing notice object, a null _note or a null _layer each make the result false.
        object note = notice == null ? null : typeof(Notification).GetField("_note", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(notice.GetComponent<Notification>());
        return note != null && note.GetType().GetField("_layer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(note) != null;
    }

    [Fact]
    public void StorageCleanShowsTheFreedSizeAsANoticeAndLeavesThePageShown()
    {
        // Prepares 120 MB for the clean to free, so the notice has a size to show.
        StandIn_SetCleanableMemory(120);
        LauncherStart.RunCommand("click " + Bar + "CleanEntry");
        // The method group is passed straight to RunUntil, and the click's notice may take several
        // frames to appear.
        Assert.True(Loop.RunUntil(NoticeShown));
        // The Home page stays in place and no popup opens; the notice appears outside the popup
        // stack.
        Assert.NotNull(GameObject.Find("UI/ViewCalibrator/LauncherApp/MenuLayer/Home"));
        Assert.Equal(0, PopupManager.Instance.PopupCount);
        // The notice goes after its two seconds.
        Assert.True(Loop.RunUntil(() => !NoticeShown(), 4));
    }

    [Fact]
    public void BrightnessWindowShowsTheLevelAndASwipeOnTheHeadsetsTouchpadStepsIt()
    {
        // Each call moves the level by one, so the loop reaches 5 from whatever level the earlier
        // tests left.
        while (SolvodexJNI.GetBrightnessLevel() != 5)
        {
            if (SolvodexJNI.GetBrightnessLevel() > 5)
                SolvodexJNI.BrightnessDown();
            else
                SolvodexJNI.BrightnessUp();
        }
        LauncherStart.RunCommand("click " + Bar + "BrightnessEntry");
        BrightnessWindow window = null;
        // The window is captured inside the condition so the test can use it once it is found.
        Assert.True(Loop.RunUntil(() => (window = UnityEngine.Object.FindObjectOfType<BrightnessWindow>()) != null));
        // The level is shown times ten: level 5 reads "50".
        Assert.Equal("50", ShownVolume(window));

        // Leftwards by 7.5 units of the pad's 25.6 pixels: two steps up.
        LauncherStart.RunCommand("touchpad down 500 300");
        // The x position goes from 500 to 400 to 308, 192 pixels to the left, which is the 7.5
        // units counted in the comment above.
        LauncherStart.RunCommand("touchpad move 400 300");
        LauncherStart.RunCommand("touchpad move 308 300");
        LauncherStart.RunCommand("touchpad up 308 300");
        // Two steps up from 5 give 7, shown as "70".
        Assert.Equal(7, SolvodexJNI.GetBrightnessLevel());
        Assert.Equal("70", ShownVolume(window));
    }

    [Fact]
    public void ViewCalibrationIsConfirmedByReleasingTheHeadsetsTouchpad()
    {
        LauncherStart.RunCommand("click " + Bar + "CalibrateEntry");
        // The click starts calibration at once.
        Assert.True(MonoBehaviourSingleton<VRViewCalibrator>.Instance.IsCalibrating);
        LauncherStart.RunCommand("touchpad down 500 300");
        // Pressing the touchpad alone does not end calibration; only the release does.
        Assert.True(MonoBehaviourSingleton<VRViewCalibrator>.Instance.IsCalibrating);
        LauncherStart.RunCommand("touchpad up 500 300");
        Assert.True(Loop.RunUntil(() => !MonoBehaviourSingleton<VRViewCalibrator>.Instance.IsCalibrating));
    }
}
