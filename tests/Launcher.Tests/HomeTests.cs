using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

// The home screen as the launcher's start builds it: its content from the server, popups, and the status bar.
public class HomeTests : IDisposable
{
    [DllImport("almevel_unity")]
    private static extern void StandIn_SetBattery(int level, int status, int plugged);

    public HomeTests()
    {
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
        Loop.RunUntil(() => apps.CoverData != null && apps.CoverData.images != null && apps.BGImage.width == 40);
        Assert.Equal("http://img.example/img/apps.png", apps.CoverData.images);
        Assert.Equal(30, apps.BGImage.height);
        Assert.Equal(WindowGroup.WINDOW_GROUP_VIDEO, apps.CoverData.WinGroup);
        Assert.Equal(WindowType.WINDOW_TYPE_APP, apps.CoverData.WinType);

        LauncherStart.RunCommand("click UI/ViewCalibrator/LauncherApp/MenuLayer/Home/Cover#1Handle/Cover#1");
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
        GameObject popup = LauncherApp.Instance.OpenModalPopup(template, true, () => closed = true);
        PlayerLoop.RunFrames(2);
        Assert.Equal(1, PopupManager.Instance.PopupCount);

        LauncherStart.RunCommand("key Escape");
        Loop.RunUntil(() => closed && !popup);
        Assert.Equal(0, PopupManager.Instance.PopupCount);
        Assert.True(closed);
        Assert.False(popup);
    }

    [Fact]
    public void BatteryReportFromTheDeviceReachesTheStatusBar()
    {
        PlayerLoop.RunFrame();
        SystemCenterUI statusBar = GameObject.Find("UI/ViewCalibrator/LauncherApp/StatusBar").GetComponent<SystemCenterUI>();
        StandIn_SetBattery(30, 2, 1);
        Assert.DoesNotContain("30", statusBar.BatteryText);
        PlayerLoop.RunFrame();
        Assert.EndsWith(" 30", statusBar.BatteryText);
        Assert.True(statusBar._ChargeImage.Enabled);
    }
}
