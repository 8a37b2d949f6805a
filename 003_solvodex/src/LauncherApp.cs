using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using solvodex;

/// <summary>
/// The root of the launcher's UI (UI/ViewCalibrator/LauncherApp). Its MenuLayer holds the pages:
/// Home, and one page per window group (Video, Activation, UserManager, Search). Opening a group
/// hides the current page and remembers it, so TryReturnToLastPage can go back. Popups go through
/// PopupManager; each is given its data once it exists. It also registers the device callbacks
/// that report Wi-Fi, Bluetooth, packages, files, keys, screen and memory, and posts each as its
/// GUIMessageCenter message; the callbacks arrive on the device's threads, and the message
/// center hands them to the main loop.
/// </summary>
public class LauncherApp : MonoBehaviourSingleton<LauncherApp>
{
    /// <summary>
    /// WifiActions.STATE_CONNECTED: the status that tells the poster windows to reload.
    /// </summary>
    private const int WIFI_CONNECTED = 1;

    public bool isFingerTouchEnabled;

    private readonly List<GameObject> _pages = new List<GameObject>();
    private readonly Stack<GameObject> _lastPages = new Stack<GameObject>();
    private GameObject _currentPage;
    private readonly List<PosterWindow> _wifiReceivers = new List<PosterWindow>();

    // The delegates handed to the device library live as long as the launcher.
    private SolvodexJNI.CWifiOrBTStatusCallback _wifiStatusCallback;
    private SolvodexJNI.CWifiOrBTStatusCallback _btStatusCallback;
    private SolvodexJNI.CPackageInstallCallback _packageInstallCallback;
    private SolvodexJNI.CPackageUnInstallCallback _packageUnInstallCallback;
    private SolvodexJNI.CFileManagerCallback _fileManagerCallback;
    private SolvodexJNI.CKeyCodeVolumeCallback _volumeKeyCallback;
    private SolvodexJNI.CNewDeviceCallback _newDeviceCallback;
    private SolvodexJNI.CHeadSetCallback _headSetCallback;
    private SolvodexJNI.CKeyCodeHeadSetHookCallback _headSetHookCallback;
    private SolvodexJNI.CScreenStateCallback _screenStateCallback;
    private SolvodexJNI.CSCleanedMemoryCallback _cleanedMemoryCallback;

    protected override void InitComponents()
    {
        base.InitComponents();
        Transform menu = transform.Find("MenuLayer");
        if (menu == null)
        {
            return;
        }
        for (int i = 0; i < menu.childCount; ++i)
        {
            _pages.Add(menu.GetChild(i).gameObject);
        }
        Transform home = menu.Find("Home");
        _currentPage = home != null ? home.gameObject : null;
    }

    void Start()
    {
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.WIFI_STATUS_CALLBACK, OnWifiStatus);
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.DPNCONTROLLER_STATE_CALLBACK, OnControllerState);
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.POP_NOTIFICATION_TIPS, OnNotification);
        // Downloads stopped part-way when the launcher last ended go on, before any new one starts.
        M3U8DownloadManager.Instance().ResumeAll();
        AppDownloadManager.Instance().ResumeAll();

        _wifiStatusCallback = (state, name) => Post(new MessageWifiStatus { messageID = MessageType.WIFI_STATUS_CALLBACK, state = state, name = Marshal.PtrToStringAnsi(name) });
        SolvodexJNI.SetWifiStatusCallback(_wifiStatusCallback);
        _btStatusCallback = (state, name) => Post(new MessageBTStatus { messageID = MessageType.BT_STATUS_CALLBACK, state = state });
        SolvodexJNI.SetBluetoothStateCallback(_btStatusCallback);
        _packageInstallCallback = (pkg, code) => Post(new MessageHandlePackage { messageID = MessageType.PACKAGE_INSTALL_ACT, pkgName = Marshal.PtrToStringAnsi(pkg), returnCode = code });
        SolvodexJNI.SetPackageInstallCallback(_packageInstallCallback);
        _packageUnInstallCallback = (pkg, code) => Post(new MessageHandlePackage { messageID = MessageType.PACKAGE_UNINSTALL_ACT, pkgName = Marshal.PtrToStringAnsi(pkg), returnCode = code });
        SolvodexJNI.SetPackageUnInstallCallback(_packageUnInstallCallback);
        _fileManagerCallback = (type, success) => Post(new MessageFileManager { messageID = MessageType.FILE_OPERATE_CALLBACK, type = (MessageFileManager.optype)type, success = success });
        SolvodexJNI.SetFileManagerCallback(_fileManagerCallback);
        // The volume key steps the system volume; the message carries the new volume on the 0-150 scale.
        _volumeKeyCallback = volumeEvent => Post(new VolumeMessage { messageID = MessageType.VOLUME_CHANGED, value = MultiThreadCallUnitl.Instance().updateSystemVolume(volumeEvent) });
        SolvodexJNI.SetKeyCodeVolumeCallback(_volumeKeyCallback);
        _newDeviceCallback = (path, mounted) => Post(new NewDeviceMessage { messageID = MessageType.NEW_DEVICE_MOUNTED, mountedPath = Marshal.PtrToStringAnsi(path), isMounted = mounted });
        SolvodexJNI.SetNewDeviceCallback(_newDeviceCallback);
        _headSetCallback = () => Post(new MessageBase { messageID = MessageType.HEADSET_OUT_CALLBACK });
        SolvodexJNI.SetHeadSetCallback(_headSetCallback);
        _headSetHookCallback = () => Post(new MessageBase { messageID = MessageType.MEDIA_PLAY_PAUSE });
        SolvodexJNI.SetKeyCodeHeadSetHookCallback(_headSetHookCallback);
        _screenStateCallback = on => Post(new MessageBase { messageID = on ? MessageType.POWER_SCREEN_ON : MessageType.POWER_SCREEN_OFF });
        SolvodexJNI.SetScreenStateCallback(_screenStateCallback);
        _cleanedMemoryCallback = size => Post(new CleanedMemoryMessage { messageID = MessageType.MEMORY_CLEANED, memorySize = size.ToString() });
        SolvodexJNI.SetCleanedMemoryCallback(_cleanedMemoryCallback);
    }

    void OnDestroy()
    {
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.WIFI_STATUS_CALLBACK, OnWifiStatus);
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.DPNCONTROLLER_STATE_CALLBACK, OnControllerState);
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.POP_NOTIFICATION_TIPS, OnNotification);
    }

    private void OnNotification(MessageBase message)
    {
        MessagePopNotification notice = (MessagePopNotification)message;
        Notification.Instance.OpenNotifiction(notice.text, notice.seconds);
    }

    // While the settings bar lets the touchpad step its open window, the finger's swipe reaches the volume or
    // brightness window (a BrightnessWindow is a VolumeWindow).
    void Update()
    {
        if (!isFingerTouchEnabled || InputAdaptor.TouchDistance == 0 || SettingsList._popupWindow == null)
        {
            return;
        }
        VolumeWindow window = SettingsList._popupWindow.GetComponent<VolumeWindow>();
        if (window != null)
        {
            window.sendFingerTouchData((int)InputAdaptor.TouchDistance);
        }
    }

    // A controller connected or left: the input modules follow it, and so do the raycasters of the launcher and of
    // the windows that switch theirs on a pointer change.
    private void OnControllerState(MessageBase message)
    {
        InputManager.RestoreInputModules();
        InputManager.SwitchRaycastModule(gameObject, !DayDreamControllerAdaptor.isDayDreamModule);
        Post(new MessageUpdateCurrentRaycatser { messageID = MessageType.UPDATE_CURRENT_RAYCASTER, type = DayDreamControllerAdaptor.isDayDreamModule });
    }

    private static void Post(MessageBase message)
    {
        GUIMessageCenter.GetInstance().PostGUIMessage(message);
    }

    private void OnWifiStatus(MessageBase message)
    {
        MessageWifiStatus status = (MessageWifiStatus)message;
        if (status.state != WIFI_CONNECTED)
        {
            return;
        }
        foreach (PosterWindow receiver in _wifiReceivers.ToArray())
        {
            receiver.sendWifiBroadcast(status.state);
        }
    }

    public void addOneWifiBroadcastReceiver(PosterWindow receiver)
    {
        if (!_wifiReceivers.Contains(receiver))
        {
            _wifiReceivers.Add(receiver);
        }
    }

    public void removeOneWifiBroadcastReceiver(PosterWindow receiver)
    {
        _wifiReceivers.Remove(receiver);
    }

    #region Pages
    private GameObject PageOf(WindowGroup group)
    {
        string name;
        switch (group)
        {
            case WindowGroup.WINDOW_GROUP_VIDEO: name = "Video"; break;
            case WindowGroup.WINDOW_GROUP_ACTIVIATION: name = "Activation"; break;
            case WindowGroup.WINDOW_GROUP_USERMANAGER: name = "UserManager"; break;
            case WindowGroup.WINDOW_GROUP_SEARCH: name = "Search"; break;
            default: return null;
        }
        Transform page = transform.Find("MenuLayer/" + name);
        return page != null ? page.gameObject : null;
    }

    /// <summary>
    /// Shows the group's page with its windows set to the data's type; the page it replaces is
    /// remembered. An invalid group changes nothing.
    /// </summary>
    public void ActiveWindowGroup(WindowData data)
    {
        GameObject page = PageOf(data.WinGroup);
        if (page == null)
        {
            return;
        }
        foreach (PosterWindow window in page.GetComponentsInChildren<PosterWindow>(true))
        {
            window.WinType = data.WinType;
        }
        if (page == _currentPage)
        {
            return;
        }
        if (_currentPage != null)
        {
            _lastPages.Push(_currentPage);
            _currentPage.SetActive(false);
        }
        _currentPage = page;
        page.SetActive(true);
    }

    public bool TryReturnToLastPage()
    {
        if (_lastPages.Count == 0)
        {
            return false;
        }
        if (_currentPage != null)
        {
            _currentPage.SetActive(false);
        }
        _currentPage = _lastPages.Pop();
        _currentPage.SetActive(true);
        return true;
    }

    public void HideAllPage()
    {
        foreach (GameObject page in _pages)
        {
            page.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the current page again once no popup covers it.
    /// </summary>
    public void TryShowCurrentPage()
    {
        if (_currentPage != null && MonoBehaviourSingleton<PopupManager>.Instance.PopupCount == 0)
        {
            _currentPage.SetActive(true);
        }
    }
    #endregion

    #region Popups
    private static PopupManager.AnimationCompleteCallback Callback(Action onClose)
    {
        if (onClose == null)
        {
            return null;
        }
        return () => onClose();
    }

    public GameObject OpenModalPopup(GameObject prefab, bool skipAnm, Action onClose)
    {
        return MonoBehaviourSingleton<PopupManager>.Instance.OpenModal(prefab, Vector3.zero, Quaternion.identity, skipAnm, Callback(onClose));
    }

    public GameObject OpenPopupYesNo(GameObject prefab, Vector3 pos, Quaternion rot, YesNoData data, bool skipAnm, Action onClose = null)
    {
        GameObject window = MonoBehaviourSingleton<PopupManager>.Instance.OpenModal(prefab, pos, rot, skipAnm, Callback(onClose));
        window.GetComponentInChildren<PopupYesNo>(true).SetItemData(data);
        return window;
    }

    public GameObject OpenPopupTips(GameObject prefab, Vector3 pos, Quaternion rot, TipsData data, Action onClose)
    {
        GameObject window = MonoBehaviourSingleton<PopupManager>.Instance.OpenModal(prefab, pos, rot, false, Callback(onClose));
        window.GetComponentInChildren<PopupTips>(true).SetItemData(data);
        return window;
    }

    public GameObject OpenPopupWaiting(GameObject prefab, Vector3 pos, Quaternion rot, WaitingData data, Action onClose = null)
    {
        GameObject window = MonoBehaviourSingleton<PopupManager>.Instance.OpenModal(prefab, pos, rot, false, Callback(onClose));
        window.GetComponentInChildren<PopupWaiting>(true).SetItemData(data);
        return window;
    }

    public GameObject OpenPopupVideoInfo(GameObject prefab, string url, Action onClose = null)
    {
        GameObject window = OpenModalPopup(prefab, false, onClose);
        window.GetComponentInChildren<VideoInfoWindow>(true).videoInfoUrl = url;
        return window;
    }

    public GameObject OpenPopupAppInfo(GameObject prefab, string url, Action onClose)
    {
        GameObject window = OpenModalPopup(prefab, false, onClose);
        window.GetComponentInChildren<AppInfoWindow>(true).appInfoUrl = url;
        return window;
    }

    public GameObject OpenFavoriteOrHistory(GameObject prefab, FHScrollControl.EN_FHWindowType type, bool skipAnm, Action onClose)
    {
        GameObject window = OpenModalPopup(prefab, skipAnm, onClose);
        window.GetComponentInChildren<FHScrollControl>(true).FHWindowType = type;
        return window;
    }

    /// <summary>
    /// Closes the newest popup, and goes on closing until the given one is closed; null closes
    /// just the newest.
    /// </summary>
    public void ClosePopup(GameObject popup, PopupManager.AnimationCompleteCallback onClosed = null, bool skipAnm = false)
    {
        MonoBehaviourSingleton<PopupManager>.Instance.CloseModalDialog(onClosed, skipAnm, popup);
    }

    public void SetBlockClosePop(bool value)
    {
        MonoBehaviourSingleton<PopupManager>.Instance.SetBlockClosePop(value);
    }
    #endregion
}
