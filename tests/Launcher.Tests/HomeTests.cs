/*
 * Builds the launcher's main scene fresh for each test and checks the home page, popups, status
 * bar, tutorial and firmware prompt by driving them as a device would. The constructor clears the
 * ResourceManager singleton before building the scene, and Dispose resets the player loop and
 * clears it again, so no test sees another's state. Input arrives as LauncherStart.RunCommand text
 * commands, posted GUI messages and a native battery setter. Frames advance with
 * PlayerLoop.RunFrame(s), or with Loop.RunUntil where a server reply must land first. Assertions
 * find objects by hierarchy path under the menu layer.
 */
using System;
using System.Runtime.InteropServices;
using solvodex;
using UnityEngine;
using Xunit;

// The home screen as the launcher's start builds it: its content from the server, popups, and the status bar.
public class HomeTests : IDisposable
{
    /// <summary>
    /// Native setter for the battery values the device reports; the status bar reads them only on a
    /// later frame, not during the call.
    /// </summary>
    [DllImport("almevel_unity")]
    private static extern void StandIn_SetBattery(int level, int status, int plugged);

    /// <summary>
    /// Path prefix used by the later tests; the earlier ones spell out the same full path.
    /// </summary>
    private const string Menu = "UI/ViewCalibrator/LauncherApp/MenuLayer/";

    public HomeTests()
    {
        // Cleared before building so BuildMainScene creates a new ResourceManager instead of
        // reusing the previous test's.
        ResourceManager._instance = null;
        LauncherStart.BuildMainScene();
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        ResourceManager._instance = null;
    }


    [Fact]
    public void HomeScreenBuildsItsCoversFromTheServersClassesAndOpensTheirPages()
    {
        Cover apps = GameObject.Find("UI/ViewCalibrator/LauncherApp/MenuLayer/Home/Cover#1Handle/Cover#1").GetComponent<Cover>();
        PlayerLoop.RunFrames(2);
        // The home page loads its content once, and again whenever the device reports Wi-Fi connected.
        solvodex.GUIMessageCenter.GetInstance().PostGUIMessage(new solvodex.MessageWifiStatus { messageID = solvodex.MessageType.WIFI_STATUS_CALLBACK, state = 1 });
        // Waiting for a width of 40 makes sure the cover's image has been downloaded, not just its
        // data; the timeout result is ignored here, so a missed wait shows up as a failing assert
        // below.
        Loop.RunUntil(() => apps.CoverData != null && apps.CoverData.images != null && apps.BGImage.width == 40);
        Assert.Equal("http://img.example/img/apps.png", apps.CoverData.images);
        Assert.Equal(30, apps.BGImage.height);
        // The server's class for this cover maps to the video window group with the app type,
        // which is why the click below opens the Video page.
        Assert.Equal(WindowGroup.WINDOW_GROUP_VIDEO, apps.CoverData.WinGroup);
        Assert.Equal(WindowType.WINDOW_TYPE_APP, apps.CoverData.WinType);

        LauncherStart.RunCommand("click UI/ViewCalibrator/LauncherApp/MenuLayer/Home/Cover#1Handle/Cover#1");
        // GameObject.Find returns only active objects, so a null Home means it is hidden or gone,
        // not necessarily destroyed.
        Assert.NotNull(GameObject.Find("UI/ViewCalibrator/LauncherApp/MenuLayer/Video"));
        Assert.Null(GameObject.Find("UI/ViewCalibrator/LauncherApp/MenuLayer/Home"));

        LauncherStart.RunCommand("key Escape");
        Assert.NotNull(GameObject.Find("UI/ViewCalibrator/LauncherApp/MenuLayer/Home"));
        Assert.Null(GameObject.Find("UI/ViewCalibrator/LauncherApp/MenuLayer/Video"));
    }

    [Fact]
    public void PopupOpensOverTheHomePageAndTheBackKeyClosesIt()
    {
        PlayerLoop.RunFrame();
        GameObject template = GameObject.Find("UI/ViewCalibrator/LauncherApp/MenuLayer/Home").GetComponent<HomeTypeWindow>().PopTips;
        bool closed = false;
        // The callback runs when the popup closes, which the flag records.
        GameObject popup = LauncherApp.Instance.OpenModalPopup(template, true, () => closed = true);
        PlayerLoop.RunFrames(2);
        Assert.Equal(1, PopupManager.Instance.PopupCount);

        LauncherStart.RunCommand("key Escape");
        // Unity's bool conversion on a GameObject turns false once the object is destroyed, though
        // the reference itself stays non-null.
        Loop.RunUntil(() => closed && !popup);
        Assert.Equal(0, PopupManager.Instance.PopupCount);
        Assert.True(closed);
        Assert.False(popup);

        // Back while closing is blocked leaves the popup open, and its close step does not run.
        bool blockedClosed = false;
        LauncherApp.Instance.OpenModalPopup(template, true, () => blockedClosed = true);
        PlayerLoop.RunFrames(2);
        // Blocking is switched on only after the popup is open, and this test never switches it
        // off again.
        LauncherApp.Instance.SetBlockClosePop(true);
        LauncherStart.RunCommand("key Escape");
        PlayerLoop.RunFrames(2);
        Assert.Equal(1, PopupManager.Instance.PopupCount);
        Assert.False(blockedClosed);
    }

    [Fact]
    public void BatteryReportFromTheDeviceReachesTheStatusBar()
    {
        PlayerLoop.RunFrame();
        SystemCenterUI statusBar = GameObject.Find("UI/ViewCalibrator/LauncherApp/StatusBar").GetComponent<SystemCenterUI>();
        StandIn_SetBattery(30, 2, 1);
        // Straight after the native call the text still lacks the new level; it appears only after
        // the next frame.
        Assert.DoesNotContain("30", statusBar.BatteryText);
        PlayerLoop.RunFrame();
        Assert.EndsWith(" 30", statusBar.BatteryText);
        // With the values passed above, the charge icon is shown.
        Assert.True(statusBar._ChargeImage.Enabled);
    }

    [Fact]
    public void HomeReloadedWhileHiddenFillsItsCovers()
    {
        Cover apps = GameObject.Find(Menu + "Home/Cover#1Handle/Cover#1").GetComponent<Cover>();
        PlayerLoop.RunFrame();
        // All pages are hidden after a single frame, before the server has replied, yet the covers
        // still fill; the wait's result is asserted, so a timeout fails the test.
        LauncherApp.Instance.HideAllPage();
        Assert.True(Loop.RunUntil(() => apps.CoverData != null && apps.CoverData.images != null));
        Assert.Equal("http://img.example/img/apps.png", apps.CoverData.images);
    }

    [Fact]
    public void TutorialTilePagesThroughItsFiveCardsAndRemindsAtTheEnds()
    {
        PlayerLoop.RunFrame();
        // The window is instantiated from a prefab, hence Unity's "(Clone)" suffix in the paths
        // below.
        LauncherStart.RunCommand("click " + Menu + "Home/Cover#Tutorial");
        string window = Menu + "TutorialWindow(Clone)/";
        TutorialBoard board = GameObject.Find(window + "TutorialBoard").GetComponent<TutorialBoard>();
        PlayerLoop.RunFrame();
        // The cards are named "1" to "5", so the foreground's name tells which card is showing.
        Assert.Equal("1", board.ForeGround.name);

        // Four clicks of Next take the board from card 1 to card 5.
        for (int i = 0; i < 4; i++)
        {
            LauncherStart.RunCommand("click " + window + "Next");
        }
        Assert.Equal("5", board.ForeGround.name);
        SolvodexUISimpleButton reminder = GameObject.Find(window + "Reminder").GetComponent<SolvodexUISimpleButton>();
        Assert.False(reminder.enabled);
        // A fifth Next stays on card 5 and enables the reminder; Pre then goes back to 4 and
        // disables it again.
        LauncherStart.RunCommand("click " + window + "Next");
        Assert.Equal("5", board.ForeGround.name);
        Assert.True(reminder.enabled);
        LauncherStart.RunCommand("click " + window + "Pre");
        Assert.Equal("4", board.ForeGround.name);
        Assert.False(reminder.enabled);
    }

    [Fact]
    public void FirmwareReleaseOpensTheUpdatePromptWhichTheFotaTileOpensAgainAndItsUpgradeReportsTheResult()
    {
        PlayerLoop.RunFrame();
        // The text after the version and the second argument is the change list split at "|", so
        // "New tutorial" becomes ChangeListItem#2.
        LauncherStart.RunCommand("fota 2.1.0 0 Faster Wi-Fi|New tutorial");
        GameObject prompt = null;
        // The assignment inside the condition keeps the found prompt for the asserts that follow.
        Assert.True(Loop.RunUntil(() => (prompt = GameObject.Find(Menu + "FotaPopupWindow(Clone)")) != null));
        PlayerLoop.RunFrame();
        Assert.Equal("新版本 2.1.0", prompt.transform.Find("TextTitle").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("New tutorial", prompt.transform.Find("ChangeListItem#2").GetComponent<ChangeListItem>().ChangeListItemData.name);
        Assert.True(prompt.transform.Find("Cancel").GetComponent<SolvodexUISimpleButton>().enabled);
        Assert.False(prompt.transform.Find("UpgradeForce").GetComponent<SolvodexUISimpleButton>().enabled);

        LauncherStart.RunCommand("click " + Menu + "FotaPopupWindow(Clone)/Cancel");
        Assert.True(Loop.RunUntil(() => !prompt));
        // After Cancel the Fota cover reopens the same prompt.
        LauncherStart.RunCommand("click " + Menu + "Home/Cover#Fota");
        Assert.True(Loop.RunUntil(() => GameObject.Find(Menu + "FotaPopupWindow(Clone)") != null));

        StandIn_SetBattery(80, 4, 0);
        LauncherStart.RunCommand("click " + Menu + "FotaPopupWindow(Clone)/Upgrade");
        PopupTips tip = null;
        // FindObjectOfType returns the first active PopupTips in the scene, wherever it sits.
        Assert.True(Loop.RunUntil(() => (tip = UnityEngine.Object.FindObjectOfType<PopupTips>()) != null));
        Assert.Equal(LocalStrings.Instance().Get(51389), tip.TipsData.title);
    }
}
