/*
 * Drives the personal-center window: it shows the account's nickname, avatar and login state, plus
 * free disk space. Start creates the AccountManager, logs in to the server if the stored account
 * is logged in, and hooks the account panel's click to logout. The first Update loads the display
 * data, and the free-space text refreshes every 120 seconds. A wifi broadcast re-runs login when
 * the user is logged in but no session id is held yet.
 */
using UnityEngine;
using System;
using MiniJSON;
using solvodex;

class PersonalCenter : PosterWindow 
{
    private PersonalAccount _personalaccount;
    private LauncherApp app;
    public static PersonalCenter Instance;
    /// <summary>
    /// Static and never set back to true here, so the first-frame data load happens once per run of
    /// the program.
    /// </summary>
    private static bool m_bFirstRun = true;

    private SolvodexUIText _memory;
    private float _refreshMemInterval = 120.0f;

    protected void Start()
    {
        _memory = GetComponentInChildren<SolvodexUIText>();
        _memory.TextString = GetFreeMemStr();

        LocalWindowManager._localmanager = GetComponentsInChildren<LocalManager>();
        // listen wifi connection notification
        app = transform.GetComponentInParent<LauncherApp>();
        app.addOneWifiBroadcastReceiver(this);
        Instance = this;
        // Construction sets AccountManager.Instance and loads the stored account, so _islogin is
        // already current on the next line.
        AccountManager accountMgr = new AccountManager();
        //user login
        if (AccountManager.Instance._islogin)
        {
            LoginServer();
        }

        _personalaccount = GetComponentInChildren<PersonalAccount>();
        _personalaccount.OnClick = OnQuit;
    }

    protected override void Update()
    {
        base.Update();

        if (m_bFirstRun)
        {
            UpdatePersonData();
            m_bFirstRun = false;
        }

        // Counts down by frame time; for example, after 120 seconds of frames it reaches 0 or
        // below, refreshes the text, and restarts at 120.
        _refreshMemInterval -= Time.deltaTime;
        if (_refreshMemInterval <= 0)
        {
            _memory.TextString = GetFreeMemStr();
            _refreshMemInterval = 120.0f;
        }

    }

    public override void Close(OnClosedDelegate onClosed)
    {
        base.Close(onClosed);

        app.removeOneWifiBroadcastReceiver(this);
    }

    public override void sendWifiBroadcast(int connection)
    {
        // Acts only after the first data load and only while logged in without a session id.
        if (!m_bFirstRun && AccountManager.Instance._islogin)
        {
            if (string.IsNullOrEmpty(AccountManager.Instance._sessionid))
            {
                UpdatePersonData();
                LoginServer();
            }
        }
    }

    private void OnQuit()
    {
        // The server logout and data clearing run before the native logout.
        AccountManager.Instance.OnUserQuit();
        SolvodexJNI.UserLogout();
    }

    public void UpdatePersonData() {
        // Reloads the stored account first, so the panel shows the device's current login state.
        AccountManager.Instance.Refresh();

        PersonalData data = new PersonalData();
        data.login = AccountManager.Instance._islogin;
        data.name = AccountManager.Instance._nickname;
        data.avatar = AccountManager.Instance._avatar;
        _personalaccount.Data = data;
    }

    /// <summary>
    /// Send message to server to get account session.
    /// </summary>
    private void LoginServer()
    {
        // Sends the login now and also starts the 15-minute timer, even before the reply arrives.
        AccountManager.Instance.SendHttpRequest( HttpRequestType.LOGIN_SERVER);
        AccountManager.Instance.SetTimer();
    }

    /// <summary>
    /// Gets the free mem str.
    /// </summary>
    /// <returns>The free mem STR.</returns>
    private string GetFreeMemStr() {
        // Prefixes the localized label 51000 to the free space of the drive holding the Pictures
        // folder. For "C:\Users\x\Pictures" the drive is "C:"; a path with no colon gives an empty
        // drive string. The value is followed by "G".
        string result = LocalStrings.Instance().Get(51000);
        string path=Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        string disk=path.Substring(0,path.IndexOf(":")+1);
        result = result + SolvodexJNI.GetTargetDiskFreeSpace(disk).ToString() + "G";
        return result;
    }
}
