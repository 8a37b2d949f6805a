/*
 * Drives the launcher's account screens the way a user does, by clicking scene objects by their
 * full path and typing on the on-screen keyboard, then checks the account manager, the device
 * store reached through SolvodexJNI and the launcher's log. Each test starts from a freshly built
 * main scene, with the resource manager's instance cleared and the personal center set to a first
 * run. Dispose signs out and resets the player loop. Replies arrive over several frames, so tests
 * wait with Loop.RunUntil and search the messages the log handler has collected.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

// The account part as the launcher's start builds it: sign-in typed on the on-screen keyboard and sign-out, the
// orders list and the activation code, against the stand-in sign-in and store servers.
public class AccountTests : IDisposable
{
    /// <summary>
    /// Path prefix of the launcher's menu layer, shared by every click and lookup below.
    /// </summary>
    private const string Menu = "UI/ViewCalibrator/LauncherApp/MenuLayer/";
    private readonly List<string> _log = new List<string>();

    public AccountTests()
    {
        // Cleared so the start below does not reuse the previous test's resource manager.
        ResourceManager._instance = null;
        // A fresh start of the launcher: the personal center reads the device's account on its first update.
        typeof(PersonalCenter).GetField("m_bFirstRun", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
        // Every log message from here until Dispose is kept in _log, and the tests search it for
        // the servers' replies as the launcher logs them.
        Application.logMessageReceived += OnLog;
    }

    public void Dispose()
    {
        // The handler is removed first, then the device account is signed out and the frame loop
        // and resource manager cleared, so the next test starts with none of this test's state.
        Application.logMessageReceived -= OnLog;
        SolvodexJNI.UserLogout();
        PlayerLoop.Reset();
        ResourceManager._instance = null;
    }

    private void OnLog(string message, string stackTrace, LogType type)
    {
        lock (_log)
        {
            _log.Add(message);
        }
    }

    private bool Logged(string message)
    {
        // The handler and this lookup both lock the list, so a message is never added while the
        // list is searched.
        lock (_log)
        {
            return _log.Contains(message);
        }
    }

    // The launcher starts on a device that holds no account, or the account 13800138000 signed in before.
    private static void StartLauncher(bool accountHeld)
    {
        // Any account left on the device is signed out first. With accountHeld, the login flag,
        // account, password and user id are saved before the scene is built, so the personal
        // center's first run finds them.
        SolvodexJNI.UserLogout();
        if (accountHeld)
        {
            SolvodexJNI.SaveIsLogin(true);
            SolvodexJNI.SaveUserAccount("13800138000");
            SolvodexJNI.SavePassword("secret123");
            SolvodexJNI.SaveUserId("U42");
        }
        LauncherStart.BuildMainScene();
        // Two frames let the new scene update before a test clicks anything.
        PlayerLoop.RunFrames(2);
    }


    private static void SignInWith(string account, string password)
    {
        // Opens the sign-in form from the personal center. Each Enter below confirms the text
        // typed just before it: the account first, then the password.
        LauncherStart.RunCommand("click " + Menu + "Home/PersonalCenter/Account/login");
        LauncherStart.RunCommand("click " + Menu + "UserManager/FuncButton/LoginButton");
        LauncherStart.RunCommand("type " + account);
        LauncherStart.RunCommand("click " + Menu + "UserManager/Keyboard/SpecialKeys/Enter");
        LauncherStart.RunCommand("type " + password);
        LauncherStart.RunCommand("click " + Menu + "UserManager/Keyboard/SpecialKeys/Enter");
    }

    // The orders window, as its tab in the personal center shows it.
    private static OrderScrollControl ShowOrders()
    {
        LauncherStart.RunCommand("click " + Menu + "Home/PersonalCenter/OrderTab");
        return LauncherApp.Instance.GetComponentInChildren<OrderScrollControl>();
    }

    private static string DeviceUserId()
    {
        // GetUserID returns unmanaged memory. It is copied into a managed string before
        // ReleasePointerMemory frees it; doing these steps the other way round would read freed
        // memory.
        IntPtr id = SolvodexJNI.GetUserID();
        string result = Marshal.PtrToStringAnsi(id);
        SolvodexJNI.ReleasePointerMemory(id);
        return result;
    }

    [Fact]
    public void SignInTypedOnTheKeyboardStoresTheSessionAndSignOutEndsIt()
    {
        StartLauncher(false);
        SignInWith("13800138000", "secret123");
        // Waits for the OkSets panel under the user manager before checking the session and the
        // device store.
        Loop.RunUntil(() => GameObject.Find(Menu + "UserManager/OkSets") != null);
        // The session id is checked on the account manager; the next two checks read the device
        // store instead.
        Assert.Equal("S123", AccountManager.Instance._sessionid);
        Assert.True(SolvodexJNI.IsUserLogin());
        Assert.Equal("U42", DeviceUserId());

        // Confirming returns to the personal center, whose account widget then holds the signed-in
        // user's data.
        LauncherStart.RunCommand("click " + Menu + "UserManager/OkSets/OkButton");
        PersonalAccount account = GameObject.Find(Menu + "Home/PersonalCenter/Account").GetComponent<PersonalAccount>();
        Assert.True(account.Data.login);
        Assert.Equal("Nick", account.Data.name);
        LauncherStart.RunCommand("click " + Menu + "Home/PersonalCenter/Account/logout");
        // Sign-out first asks in a popup cloned from a template, which is found by its "(Clone)"
        // name.
        Loop.RunUntil(() => GameObject.Find(Menu + "AccountQuitPopup(Clone)/yes") != null);
        LauncherStart.RunCommand("click " + Menu + "AccountQuitPopup(Clone)/yes");
        // RunUntil's result is not asserted here, so the logout reply is checked again. After it,
        // the device store, the account manager and the widget must all show no sign-in.
        Loop.RunUntil(() => Logged("ParseOutLoginJsonData {\"header\":{\"retStatus\":\"200\"}}"));
        Assert.True(Logged("ParseOutLoginJsonData {\"header\":{\"retStatus\":\"200\"}}"));
        Assert.False(SolvodexJNI.IsUserLogin());
        Assert.False(AccountManager.Instance._islogin);
        Assert.False(account.Data.login);
    }

    [Fact]
    public void RefusedSignInShowsTheServersMessageAndStoresNothing()
    {
        StartLauncher(false);
        // Same account with a wrong password. The server's message appears in the keyboard's
        // overlapping tips popup.
        SignInWith("13800138000", "wrongpass1");
        PopupTips tips = GameObject.Find(Menu + "UserManager/Keyboard").GetComponent<KeyboardManager>().keyboardInputManager.OverlapTips.GetComponent<PopupTips>();
        Loop.RunUntil(() => tips.TipsData.title == "Wrong account or password");
        Assert.Equal("Wrong account or password", tips.TipsData.title);
        // The waiting popup closes with the reply.
        Assert.True(Loop.RunUntil(() => PopupManager.Instance.PopupCount == 0, 2));
        // A refused sign-in leaves no session, no device sign-in and no OkSets panel.
        Assert.Null(AccountManager.Instance._sessionid);
        Assert.False(SolvodexJNI.IsUserLogin());
        Assert.Null(GameObject.Find(Menu + "UserManager/OkSets"));
    }

    [Fact]
    public void HeldAccountsOrdersAreListedAndOneIsDeleted()
    {
        StartLauncher(true);
        OrderScrollControl orders = ShowOrders();
        // The held account's two orders are listed with the session saved at start. The cells'
        // order is not fixed, so their titles are sorted before they are compared.
        Loop.RunUntil(() => orders.GetComponentsInChildren<OrderIcon>().Length == 2);
        List<string> titles = new List<string>();
        foreach (OrderIcon cell in orders.GetComponentsInChildren<OrderIcon>())
        {
            titles.Add(cell.ItemData.title);
        }
        titles.Sort();
        Assert.Equal(new string[] { "Deep Sea", "Moon" }, titles);
        Assert.Equal("S123", AccountManager.Instance._sessionid);

        // Nothing in the launcher calls a cell's OnDeleteClick (the cell has no delete button), and the code only logs
        // the server's reply.
        OrderIcon moon = Array.Find(orders.GetComponentsInChildren<OrderIcon>(), cell => cell.ItemData.orderId == "O2");
        moon.OnDeleteClick();
        Loop.RunUntil(() => Logged("delete order jsonData: {\"header\":{\"retStatus\":\"200\"}}"));
        Assert.True(Logged("delete order jsonData: {\"header\":{\"retStatus\":\"200\"}}"));
    }

    [Fact]
    public void ActivationCodeAddsItsAppsToTheAccount()
    {
        StartLauncher(true);
        OrderScrollControl orders = ShowOrders();
        Loop.RunUntil(() => orders.GetComponentsInChildren<OrderIcon>().Length > 0);
        // The Activation button in the orders window opens its own keyboard, and Enter sends the
        // typed code.
        LauncherStart.RunCommand("click " + Menu + "Home/LocalWindowManager/OrderScrollControl/Activation");
        LauncherStart.RunCommand("type abc123");
        LauncherStart.RunCommand("click " + Menu + "Activation/Keyboard/SpecialKeys/Enter");
        // The code adds two apps, 101 and 102, each logged with its own reply. The wait ends once
        // both lines are present, in whichever order they came.
        Loop.RunUntil(() => Logged("ParseAddShareJson JsonData: {\"header\":{\"retStatus\":\"200\",\"appid\":\"101\"}}")
            && Logged("ParseAddShareJson JsonData: {\"header\":{\"retStatus\":\"200\",\"appid\":\"102\"}}"));
        Assert.True(Logged("ParseAddShareJson JsonData: {\"header\":{\"retStatus\":\"200\",\"appid\":\"101\"}}"));
        Assert.True(Logged("ParseAddShareJson JsonData: {\"header\":{\"retStatus\":\"200\",\"appid\":\"102\"}}"));
        // Afterwards the activation panel shows its OkSets and has closed its keyboard.
        Assert.NotNull(GameObject.Find(Menu + "Activation/OkSets"));
        Assert.Null(GameObject.Find(Menu + "Activation/Keyboard"));
    }
}
