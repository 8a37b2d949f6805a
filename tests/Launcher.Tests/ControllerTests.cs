/*
 * Drives the launcher's controller support through text commands and host hooks, then checks what
 * the input adaptors, the tutorial pages, the pointer module and the pairing list report. The
 * constructor clears ResourceManager's singleton before it builds the main scene, so each test
 * gets a fresh scene, and Dispose disconnects the controller before it resets the loop. Page reads
 * the tutorial's newest child as the page on show, and Press sends a press and a release with no
 * frame between them. Within a test, order matters: frames are run exactly where a one-frame edge
 * or a swipe has to be consumed or read.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using garvovel;
using solvodex;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The handheld controller, as the device reports it through the host's controller commands: the launcher reads it
// through the garvovel layer, its pointer clicks what its ray hits, and its controller tutorial walks through with it.
public class ControllerTests : IDisposable
{
    private const string Home = "UI/ViewCalibrator/LauncherApp/MenuLayer/Home";
    /// <summary>
    /// Full scene path of the tutorial instance; the "(Clone)" suffix is the name Unity gives an
    /// instantiated prefab.
    /// </summary>
    private const string Tutorial = "UI/ViewCalibrator/LauncherApp/SolvodexControllerTutorial(Clone)";

    /// <summary>
    /// Native entry point in almevel_unity that registers a Bluetooth device by name, address and
    /// state; the pairing test uses it to make a device appear in the pairing window's list.
    /// </summary>
    [DllImport("almevel_unity")]
    private static extern void StandIn_AddBluetoothDevice(string name, string addr, int state);

    /// <summary>
    /// Two frames are run after the build so that the new scene's objects have gone through their
    /// first updates before a test sends commands.
    /// </summary>
    public ControllerTests()
    {
        ResourceManager._instance = null;
        LauncherStart.BuildMainScene();
        PlayerLoop.RunFrames(2);
    }

    public void Dispose()
    {
        // Disconnecting before the reset keeps a connected controller from carrying over into the
        // next test's scene.
        LauncherStart.RunCommand("controller disconnect");
        PlayerLoop.Reset();
        ResourceManager._instance = null;
    }

    private static string Page()
    {
        // GameObject.Find returns null once the tutorial is gone, so Page throws rather than
        // answering after the tutorial closes.
        Transform tutorial = GameObject.Find(Tutorial).transform;
        return tutorial.GetChild(tutorial.childCount - 1).name;
    }

    private static void Press(string button)
    {
        // Down and up arrive back to back, so this is a short tap; tests that need a held button
        // send the two commands with frames between them.
        LauncherStart.RunCommand("controller press " + button);
        LauncherStart.RunCommand("controller release " + button);
    }

    [Fact]
    public void ButtonEdgesAndSwipesAreReadOnceAFrame()
    {
        // The test reads between frames, each first read of a frame as the frame's code would.
        LauncherStart.RunCommand("controller connect");
        Assert.True(DayDreamControllerAdaptor.isDayDreamConnected);
        // This frame consumes the connection's first frame, so the edges checked below come only
        // from the button changes.
        PlayerLoop.RunFrame();

        AndroidServiceControllerProvider.HostSetButton("trigger", true);
        // The down edge shows on the first read after the host sets the button; after one more
        // frame it is false while TriggerButton stays true, so an edge lasts exactly one frame.
        Assert.True(DayDreamControllerAdaptor.TriggerButtonDown);
        PlayerLoop.RunFrame();
        Assert.False(DayDreamControllerAdaptor.TriggerButtonDown);
        Assert.True(DayDreamControllerAdaptor.TriggerButton);
        PlayerLoop.RunFrame();
        AndroidServiceControllerProvider.HostSetButton("trigger", false);
        // The release edge follows the same rule: true on the first read, false once a frame has
        // run.
        Assert.True(DayDreamControllerAdaptor.TriggerButtonUp);
        PlayerLoop.RunFrame();
        Assert.False(DayDreamControllerAdaptor.TriggerButtonUp);
        PlayerLoop.RunFrame();

        // A slide of a tenth of the pad is no swipe; one of a half upwards is, once, as the finger leaves.
        AndroidServiceControllerProvider.HostTouch(true, new Vector2(0.5f, 0.5f));
        Assert.True(DayDreamControllerAdaptor.TouchDown);
        // A touch coming down is reported at once, but a touch on its own is not a swipe.
        Assert.False(InputAdaptor.TouchGestureDown);
        PlayerLoop.RunFrame();
        AndroidServiceControllerProvider.HostTouch(true, new Vector2(0.6f, 0.5f));
        PlayerLoop.RunFrame();
        AndroidServiceControllerProvider.HostTouch(false, Vector2.zero);
        Assert.True(DayDreamControllerAdaptor.TouchUp);
        // The finger moved only 0.1 across, from x 0.5 to 0.6, so no right swipe is reported when
        // it lifts.
        Assert.False(DayDreamControllerAdaptor.TouchGestureRight);
        PlayerLoop.RunFrame();
        AndroidServiceControllerProvider.HostTouch(true, new Vector2(0.5f, 0.6f));
        PlayerLoop.RunFrame();
        AndroidServiceControllerProvider.HostTouch(true, new Vector2(0.45f, 0.1f));
        PlayerLoop.RunFrame();
        AndroidServiceControllerProvider.HostTouch(false, Vector2.zero);
        // From (0.5, 0.6) to (0.45, 0.1), y falls by 0.5 while x changes by only 0.05; this reads
        // as a swipe up and not left, so the pad's y grows downwards.
        Assert.True(DayDreamControllerAdaptor.TouchGestureUp);
        Assert.False(DayDreamControllerAdaptor.TouchGestureLeft || DayDreamControllerAdaptor.TouchGestureDown);
        PlayerLoop.RunFrame();
        // Like a button edge, the swipe is reported only until the next frame runs.
        Assert.False(DayDreamControllerAdaptor.TouchGestureUp);
        PlayerLoop.RunFrame();
        AndroidServiceControllerProvider.HostTouch(true, new Vector2(0.5f, 0.1f));
        PlayerLoop.RunFrame();
        AndroidServiceControllerProvider.HostTouch(true, new Vector2(0.5f, 0.6f));
        PlayerLoop.RunFrame();
        AndroidServiceControllerProvider.HostTouch(false, Vector2.zero);
        // From y 0.1 to 0.6 is a swipe down; here it is read through InputAdaptor rather than the
        // controller adaptor.
        Assert.True(InputAdaptor.TouchGestureDown);
        PlayerLoop.RunFrame();

        LauncherStart.RunCommand("controller disconnect");
        // Disconnecting clears the right controller, and the trigger then reads as released.
        Assert.Null(GarvovelControllerManager.RightController);
        Assert.False(DayDreamControllerAdaptor.TriggerButton);
    }

    [Fact]
    public void ControllerTutorialIsWalkedToItsEndWithTheControllersButtonsAndSwipes()
    {
        LauncherStart.RunCommand("controller connect");
        LauncherStart.RunCommand("tutorial");
        // The tutorial replaces the home page; its first page is the plain ControllerTutorial
        // prefab.
        Assert.Equal("ControllerTutorial(Clone)", Page());
        Assert.Null(GameObject.Find(Home));

        Press("app");
        Assert.Equal("ControllerTutorial_Trigger(Clone)", Page());
        // The ray is pointed straight ahead before the trigger is pressed; the next test shows
        // that pressing the trigger while pointing at nothing leaves the Trigger page open.
        LauncherStart.RunCommand("controller point 0 0");
        Press("trigger");
        Assert.Equal("ControllerTutorial_TouchLR(Clone)", Page());

        LauncherStart.RunCommand("controller swipe left");
        // The swipe pages change over several frames, so each step waits: a left swipe first
        // removes the page's Text1 hint, and only then does a right swipe move on to the up/down
        // page.
        Assert.True(Loop.RunUntil(() => GameObject.Find(Tutorial + "/ControllerTutorial_TouchLR(Clone)/Panel/Text1") == null));
        LauncherStart.RunCommand("controller swipe right");
        Assert.True(Loop.RunUntil(() => Page() == "ControllerTutorial_TouchBT(Clone)"));
        LauncherStart.RunCommand("controller swipe up");
        Assert.True(Loop.RunUntil(() => GameObject.Find(Tutorial + "/ControllerTutorial_TouchBT(Clone)/Panel/Text1") == null));
        LauncherStart.RunCommand("controller swipe down");
        Assert.True(Loop.RunUntil(() => Page() == "ControllerTutorial_Button(Clone)"));

        // A short press of home is no recentre; one held a second is.
        Press("home");
        // After a short tap and two frames, the Button page is still on show.
        LauncherStart.RunCommand("frames 2");
        Assert.Equal("ControllerTutorial_Button(Clone)", Page());
        LauncherStart.RunCommand("controller press home");
        // The condition never holds, so this runs frames for 1.1 seconds of wall-clock time while
        // home is held, which is longer than the one second the recentre needs.
        Loop.RunUntil(() => false, 1.1);
        LauncherStart.RunCommand("controller release home");
        Assert.Equal("ControllerTutorial_Finish(Clone)", Page());

        Press("app");
        // One frame after app is pressed on the Finish page, the tutorial is gone and the home
        // page is back.
        LauncherStart.RunCommand("frames 1");
        Assert.Null(GameObject.Find(Tutorial));
        Assert.NotNull(GameObject.Find(Home));
    }

    [Fact]
    public void TheTriggerClicksWhatTheControllersRayHitsAndNothingWhereItPointsAtNothing()
    {
        LauncherStart.RunCommand("controller connect");
        LauncherStart.RunCommand("tutorial");
        Press("app");
        // Once the tutorial's first page is left with a controller connected, the event system's
        // current module is the Garvovel pointer module.
        Assert.IsType<GarvovelPointerInputModule>(EventSystem.current.currentInputModule);

        // Away from the sun and the skip button.
        LauncherStart.RunCommand("controller point -40 0");
        Press("trigger");
        Assert.Equal("ControllerTutorial_Trigger(Clone)", Page());
        // The trigger on empty space leaves the Trigger page open, and the module reports no
        // object under the ray.
        Assert.Null(((GarvovelPointerInputModule)EventSystem.current.currentInputModule).Impl.GetCurrentGameObject());

        // The skip button sits 800 right and 440 down on the launcher's canvas, 1000 in front of the controller.
        LauncherStart.RunCommand("controller point 38.66 18.96");
        // The pointer module reports the hovered object as soon as the ray moves, before any
        // button is pressed.
        Assert.Equal("Skip", ((GarvovelPointerInputModule)EventSystem.current.currentInputModule).Impl.GetCurrentGameObject().name);
        Press("trigger");
        LauncherStart.RunCommand("frames 1");
        // One frame after the trigger is pressed on Skip, the tutorial is closed and the home page
        // is shown.
        Assert.Null(GameObject.Find(Tutorial));
        Assert.NotNull(GameObject.Find(Home));
    }

    [Fact]
    public void ControllerBoundInThePairingListConnectsAndStaysListedAsConnected()
    {
        // Clicking the settings entry opens the controller pairing window, which is then found by
        // its component.
        LauncherStart.RunCommand("click UI/ViewCalibrator/LauncherApp/MenuLayer/Home/SettingsBar/SettingsList/SolvodexControllerScrollEntry");
        SolvodexControllerScroll window = UnityEngine.Object.FindObjectOfType<SolvodexControllerScroll>();
        // Bluetooth is turned on first if it is off.
        if (!SolvodexJNI.IsBluetoothEnable())
        {
            SolvodexJNI.BluetoothOnOff();
        }
        StandIn_AddBluetoothDevice("garvovel", "C0:11:22:33:44:55", (int)BluetoothActions.STATE_DISCONNECTED);
        // Rows without item data are skipped, and a row is matched by the device's address.
        Func<SolvodexControllerItem> row = () => window.GetComponentsInChildren<SolvodexControllerItem>()
            .FirstOrDefault(r => r.SolvodexControllerItemData != null && r.SolvodexControllerItemData.addr == "C0:11:22:33:44:55");
        Assert.True(Loop.RunUntil(() => row() != null));
        // A bound device that is not connected is listed in the Error state.
        Assert.Equal(DayDreamConnectionState.Error, row().SolvodexControllerItemData.state);

        EventSystem.HostClick(row().gameObject);
        // The connection happens over several frames, so the row is found again on each check
        // until it reads Connected.
        Assert.True(Loop.RunUntil(() => row() != null && row().SolvodexControllerItemData.state == DayDreamConnectionState.Connected));
        // After connecting, the device still has exactly one row.
        Assert.Single(window.GetComponentsInChildren<SolvodexControllerItem>().Where(r => r.SolvodexControllerItemData != null && r.SolvodexControllerItemData.addr == "C0:11:22:33:44:55"));
        Assert.True(DayDreamControllerAdaptor.isDayDreamModule);
        PlayerLoop.RunFrame();
        // One frame after the module flag is set, the event system has switched to the Garvovel
        // pointer module.
        Assert.IsType<GarvovelPointerInputModule>(EventSystem.current.currentInputModule);
    }
}
