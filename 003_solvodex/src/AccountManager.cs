/*
 * Keeps the device's stored account in memory and holds a server session id for it. The account is
 * read through native SolvodexJNI calls. The session id comes from an HTTP login request and is
 * renewed by a repeating 15-minute timer. The constructor publishes itself as the static Instance
 * and runs Init, which builds the timer disabled and loads the account through Refresh. The timer
 * is switched on by SetTimer, by a successful login response, or by the launcher callback while
 * logged in. Login and logout share the single pending-request slot _strReq1, so starting either
 * one cancels whatever is still pending.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Security.Cryptography;
using UnityEngine;
using System.Runtime.InteropServices;
using MiniJSON;

using solvodex;

using ElapsedEventArgs = System.Timers.ElapsedEventArgs;

/// <summary>
/// Takes no arguments and is invoked after a new session id has been stored, so callers can retry
/// work that needed the session.
/// </summary>
public delegate void SyncSessionId();
public class AccountManager
{
    /// <summary>
    /// Each construction replaces the static Instance, so other classes always reach the most
    /// recently built manager.
    /// </summary>
    public AccountManager()
    {
        Instance = this;
        Init();        
    }

    public void Init()
    {
        // TimerSpan is 1000 * 15 * 60 = 900000 ms, so the timer ticks every 15 minutes.
        _timer = new System.Timers.Timer(TimerSpan);
        _timer.Elapsed += new System.Timers.ElapsedEventHandler(Timeout);
        // With AutoReset on, the timer keeps re-firing until it is disabled. No
        // SynchronizingObject is set, so Timeout runs on a thread-pool thread.
        _timer.AutoReset = true;
        //login server after starting timer;
        _timer.Enabled = false;

        // The account is loaded here so that _islogin and the credentials are usable right after
        // `new AccountManager()` returns.
        Refresh();
    }

    public void SetTimer()
    {
        _timer.Enabled = true;
    }

    /// <summary>
    /// The timer stops first so that no tick sends a fresh login. The logout URL reads _sessionid
    /// before ClearData runs, and ClearData leaves _sessionid and _serialno untouched.
    /// </summary>
    public void OnUserQuit()
    {
        _timer.Enabled = false;
        SendHttpRequest(HttpRequestType.LOGOUT_SERVER);
        ClearData();
    }

    /// <summary>
    /// The timer runs only when the launcher is on and the user is logged in; every other
    /// combination stops it.
    /// </summary>
    public void OnLauncherStateChangedCallback(bool launcherOn)
    {
        Debug.Log("OnLauncherStateChangedCallback " + launcherOn);
        if (launcherOn && _islogin)
        {
            _timer.Enabled = true;
        }
        else
        {
            _timer.Enabled = false;
        }
    }

    /// <summary>
    /// Overwrites the cached account fields from native storage but does not touch _sessionid.
    /// </summary>
    public void Refresh()
    {
        // The account the device keeps (saved by UserLogin through the Save* calls).
        _islogin = IsUserLogin();
        _id = GetUserID();
        _name = GetUserName();
        _password = GetPassword();
        _nickname = GetUserNickname();
        _avatar = GetUserAvatar();
        _serialno = GetSerialNo();
    }

    /// <summary>
    /// Reresh the specified session Id.
    /// </summary>
    /// <returns>The specified session Id.</returns>
    public void RereshSessionId(SyncSessionId callback)
    {
        // The callback is never cleared here, so it also runs on every later successful login
        // response, including the ones the timer triggers.
        _syncSessid = callback;
        SendHttpRequest(HttpRequestType.LOGIN_SERVER);
    }

    private void ClearData()
    {
        _id = string.Empty;
        _avatar = string.Empty;
        _nickname = string.Empty;
        _name = string.Empty;
        _password = string.Empty;
        _islogin = false;
    }

    /// <summary>
    /// _strReq1 holds whichever login or logout request is pending.
    /// </summary>
    ResourceManager.StringRequest _strReq1 = null;
    ResourceManager.StringRequest _strReq2 = null;
    public void SendHttpRequest(HttpRequestType type)
    {
        string urlpre = "https://" + SolvodexSysCfg.Instance().GetUrlPrefix();
        switch (type)
        {
            case HttpRequestType.LOGIN_SERVER:
                // The cancel happens before the credential check, so a missing name or password
                // still drops the previous request while sending nothing new.
                if (_strReq1 != null)
                {
                    _strReq1.Cancel();
                }
                // With no stored credentials nothing is sent, so neither the timer nor the
                // RereshSessionId callback is triggered.
                if (string.IsNullOrEmpty(_name) || string.IsNullOrEmpty(_password))
                    return;
                string signBefore = "";
                signBefore = "https://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "passport.shop.example/api/user/login?";
                signBefore += "username=" + _name + "&password=" + WWW.EscapeURL(_password);
                
                // The response code ret is ignored; only the body text is parsed.
                _strReq1 = ResourceManager.Instance.LoadString(signBefore, delegate(string str, ResourceManager.HttpResponseCode ret)
                {
                    ParseLoginServerJsonData(str);
                });
                break;
               
            case HttpRequestType.LOGOUT_SERVER:
                if (_strReq1 != null)
                {
                    _strReq1.Cancel();
                }
                string logoutparam = urlpre + "passport.shop.example/api/user/outlogin?";
                logoutparam += "sessid=" + _sessionid;
                _strReq1 = ResourceManager.Instance.LoadString(logoutparam, delegate(string str, ResourceManager.HttpResponseCode ret)
                {
                    ParseOutLoginJsonData(str);
                });
                break;
            default:
                Debug.LogWarning("unknown http request type," + type);
                break;
        }
    }

    private void Timeout(System.Object source, ElapsedEventArgs e)
    {
        SendHttpRequest(HttpRequestType.LOGIN_SERVER);
    }

    /// <summary>
    /// Expects {"header":{"retStatus":...},"body":{"sessid":...}}. A reply without a header does
    /// nothing, and a status other than "200" shows a localized tip (string 51455) for 2 seconds.
    /// </summary>
    private void ParseLoginServerJsonData(string jsonData)
    {
        if (string.IsNullOrEmpty(jsonData))
        {
            Debug.Log("json data is null");
            return;
        }
        Debug.Log("ParseLoginServerJsonData json data received");
        // MiniJSON returns objects as Dictionary<string, object>; the `as` cast yields null for
        // any other top-level value.
        Dictionary<string, object> dict = Json.Deserialize(jsonData) as Dictionary<string, object>;

        if (dict.ContainsKey("header"))
        {
            Dictionary<string, object> header = dict["header"] as Dictionary<string, object>;
            // The status is compared as text, so the numeric 200 and the string "200" both match
            // after ToString.
            if (header.ContainsKey("retStatus") && header["retStatus"].ToString() == "200")
            {
                if (dict.ContainsKey("body"))
                {
                    Dictionary<string, object> body = dict["body"] as Dictionary<string, object>;
                    if (body.ContainsKey("sessid"))
                    {
                        _sessionid = body["sessid"].ToString();
                        if (_syncSessid != null)
                            _syncSessid();

                        // Enabling the timer here means any successful login, manual or timed,
                        // keeps the 15-minute refresh running.
                        _timer.Enabled = true;
                    }
                }
            }
            else
            {
                //display "account,name and password mismatch"
                solvodex.GUIMessageCenter.GetInstance().PostGUIMessage(
                    new solvodex.MessagePopNotification(MessageType.POP_NOTIFICATION_TIPS, LocalStrings.Instance().Get(51455), 2f));
            }
        }
    }

    #region logout callback
    /// <summary>
    /// The logout reply is only logged; no state depends on it.
    /// </summary>
    private void ParseOutLoginJsonData(string jsonData)
    {
        Debug.Log("ParseOutLoginJsonData " + jsonData);
        if (string.IsNullOrEmpty(jsonData))
        {
            Debug.Log("json data is null");
            return;
        }
        Dictionary<string, object> dict = Json.Deserialize(jsonData) as Dictionary<string, object>;

        if (dict.ContainsKey("header"))
        {
            Dictionary<string, object> header = dict["header"] as Dictionary<string, object>;
            if (header.ContainsKey("retStatus"))
            {
                Debug.Log("ParseOutLoginJsonData retStatus = ." + header["retStatus"].ToString());
            }
        }
    }
    #endregion

    #region dll
    private bool IsUserLogin()
    {
        
        return SolvodexJNI.IsUserLogin();
    }

    /// <summary>
    /// Each native getter below follows one pattern: take an IntPtr to an ANSI string, copy it into
    /// a managed string, then hand the pointer back to ReleasePointerMemory.
    /// </summary>
    private string GetMachineID()
    {

        IntPtr v_ip = SolvodexJNI.GetMachineID();
        // The copy must happen before the release, because after ReleasePointerMemory the pointer
        // no longer refers to owned memory.
        string ret = Marshal.PtrToStringAnsi(v_ip);
        SolvodexJNI.ReleasePointerMemory(v_ip);
        return ret;
    }

    private string GetUserID()
    {
        IntPtr v_ip = SolvodexJNI.GetUserID();
        string ret = Marshal.PtrToStringAnsi(v_ip);
        SolvodexJNI.ReleasePointerMemory(v_ip);
        return ret;
    }

    private string GetUserName()
    {
        IntPtr v_ip = SolvodexJNI.GetUserName();
        string ret = Marshal.PtrToStringAnsi(v_ip);
        SolvodexJNI.ReleasePointerMemory(v_ip);
        return ret;
    }

    private string GetUserAvatar()
    {
        IntPtr v_ip = SolvodexJNI.GetUserAvatar();
        string ret = Marshal.PtrToStringAnsi(v_ip);
        SolvodexJNI.ReleasePointerMemory(v_ip);
        return ret;
    }

    private string GetUserNickname()
    {
        IntPtr v_ip = SolvodexJNI.GetUserNickname();
        string ret = Marshal.PtrToStringAnsi(v_ip);
        SolvodexJNI.ReleasePointerMemory(v_ip);
        return ret;
    }

    private string GetPassword()
    {
        IntPtr v_ip = SolvodexJNI.GetPassword();
        string ret = Marshal.PtrToStringAnsi(v_ip);
        SolvodexJNI.ReleasePointerMemory(v_ip);
        return ret;
    }

    private string GetSerialNo()
    {
        IntPtr v_ip = SolvodexJNI.GetSerialNo();
        string ret = Marshal.PtrToStringAnsi(v_ip);
        SolvodexJNI.ReleasePointerMemory(v_ip);
        return ret;
    }

    private string GetTips()
    {
        IntPtr v_ip = SolvodexJNI.GetTips();
        string ret = Marshal.PtrToStringAnsi(v_ip);
        SolvodexJNI.ReleasePointerMemory(v_ip);
        return ret;
    }
    #endregion

    #region public
    /// <summary>
    /// These public fields are read directly by OrderScrollControl and PersonalCenter as the shared
    /// account state.
    /// </summary>
    public string _id;
    public string _avatar;
    public string _nickname;
    public string _name;
    public string _password;
    public string _tips;
    public string _sessionid;
    public string _serialno;
    public bool _islogin;
    public static AccountManager Instance;
    #endregion

    #region private
    //900000
    private static double TimerSpan = (1000 * 15 * 60);    

    private System.Timers.Timer _timer;

    /// <summary>
    /// Set by RereshSessionId and called from ParseLoginServerJsonData after a session id is
    /// stored.
    /// </summary>
    private SyncSessionId _syncSessid;

    private HttpRequestType _curtype;
    #endregion
}
