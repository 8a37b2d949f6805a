/*
 * Runs the category page. Covers named Cover#1 to Cover#3 open video window groups, two static
 * covers open the update and tutorial popups, and category data fetched over HTTP is handed to
 * cover handles. As on the home page, the static m_bFirstRun flag makes the first Update load the
 * content once until OnDestroy resets it, and Wi-Fi broadcasts reload only after that.
 * FotaUpdateCallbackFunc only sets static flags; Update later turns them into the update popup, an
 * upgrade result tip or a low-battery tip. All popups share the single _popupWindow slot, and the
 * close and tip-disappear callbacks clear it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using solvodex;
using LitJson;

public class HomeTypeWindow : PosterWindow
{
    public GameObject fotaUpdateWindow;
    public GameObject TutorialWindow;
    public GameObject PopTips;
    /// <summary>
    /// Static, so it is shared by every instance; set false once a load starts and true again in
    /// OnDestroy.
    /// </summary>
    static private bool m_bFirstRun = true;

    private GameObject _popupWindow = null;
    /// <summary>
    /// Set by FotaUpdateCallbackFunc when status is 1, and cleared by Update when it opens the
    /// update popup.
    /// </summary>
    static private bool newVersionChecked = false;
    /// <summary>
    /// 0 means there is nothing to show. The values 100 and 101 come from the callback, and Update
    /// resets the value to 0 once the tip is open.
    /// </summary>
    static private int upgradeResult = 0;
    /// <summary>
    /// Set by the update popup's low-battery callback; Update shows the tip only after the update
    /// popup has closed and cleared the slot.
    /// </summary>
    static private bool showLowBatteryPopWindow = false;

    private ResourceManager.StringRequest _jsonClassReq = null;
    private LauncherApp _launcher = null;
    List<CoverData> coverList = new List<CoverData>();

    static FotaPopupWindow.LowBatteryPopWindow lowBatteryHandler;
    static FotaPopupWindow.LowBatteryPopWindow lowBatteryHandlerBackup;

    /// <summary>
    /// Found once in the whole scene with FindObjectOfType and then cached, unlike HomeInfoWindow,
    /// which searches only the parents.
    /// </summary>
    private LauncherApp launcher
    {
        get
        {
            if (_launcher == null)
            {
                _launcher = FindObjectOfType<LauncherApp>();
            }
            return _launcher;
        }
    }

    /// <summary>
    /// Stored in a field so the delegate given to SetFotaUpdateCallback stays referenced while this
    /// window exists.
    /// </summary>
    private SolvodexJNI.CSFotaUpdateCallback _fotaUpdateCallback;

    protected override void Start()
    {
        base.Start();
        launcher.addOneWifiBroadcastReceiver(this);
        // Runs before any load, so covers show cached textures and have click handlers straight
        // away.
        InitCoverData();
        _fotaUpdateCallback = FotaUpdateCallbackFunc;
        SolvodexJNI.SetFotaUpdateCallback(_fotaUpdateCallback);
    }

    void Update()
    {
        base.Update();
        if (m_bFirstRun)
        {
            LoadContent();
            m_bFirstRun = false;
        }

        // Waits until no popup is tracked. It also turns on the mark on the Fota cover, so
        // clicking that cover later reopens the update popup.
        if (newVersionChecked && (_popupWindow == null))
        {
            newVersionChecked = false;
            this.transform.Find("Cover#Fota").GetComponent<StaticCover>().isMarkEnabled = true;
            if (_popupWindow == null)
            {
                _popupWindow = launcher.OpenModalPopup(fotaUpdateWindow, false, delegate() { _popupWindow = null; });
                // The popup receives its own root object and a low-battery callback that only
                // raises a flag, which the low-battery block below handles.
                _popupWindow.GetComponentInChildren<FotaPopupWindow>().setOpenedPopupWindow(_popupWindow);
                _popupWindow.GetComponentInChildren<FotaPopupWindow>().setLowBatteryCallback(delegate() {showLowBatteryPopWindow = true;});
            }
        }

        // Unlike the other two blocks, this tip opens without waiting for an empty slot and
        // replaces whatever _popupWindow held.
        if (upgradeResult == 100 || upgradeResult == 101)
        {
            Debug.Log("update upgradeResult " + upgradeResult);
            TipsData tips = new TipsData();
            if (upgradeResult == 100) {
                tips.title = LocalStrings.Instance().Get(51389);
            } else if (upgradeResult == 101) {
                tips.title = LocalStrings.Instance().Get(51390);
            }
            // When the tip disappears, OnPopupCallback closes it and clears the slot.
            tips.showtime = 5000;
            tips._OnTipsDisappear = OnPopupCallback;
            tips.type = TipsType.Warning;

            Vector3 posi = new Vector3(0.0f, 0.0f, 0.0f);
            Quaternion deg=new Quaternion();
            // A zero Euler rotation is the identity, so the tip opens at the origin with no
            // rotation.
            deg = Quaternion.Euler(0.0f, 0.0f, 0.0f);
            _popupWindow = launcher.OpenPopupTips(PopTips,posi, deg, tips, null);
            // Reset so that each result produces a single tip.
            upgradeResult = 0;
        }

        if(showLowBatteryPopWindow && (_popupWindow == null))
        {
            // Cleared first so the tip opens only once per low-battery report.
            showLowBatteryPopWindow = false;
            TipsData tips = new TipsData();
            tips.title = LocalStrings.Instance().Get(51388);
            tips.showtime = 5000;
            tips._OnTipsDisappear = OnPopupCallback;
            tips.type = TipsType.Warning;

            Vector3 posi = new Vector3(0.0f, 0.0f, 0.0f);
            Quaternion deg=new Quaternion();
            deg = Quaternion.Euler(0.0f, 0.0f, 0.0f);
            _popupWindow = launcher.OpenPopupTips(PopTips,posi, deg, tips, null);
        }
    }

    void InitCoverData()
    {
        // Both static covers start without a mark and share OnCoverClick, which tells them apart
        // by name.
        StaticCover[] statics = this.transform.GetComponentsInChildren<StaticCover>();
        for(int i = 0;i < statics.Length;++i)
        {
            if(statics[i].gameObject.name == "Cover#Fota")
            {
                statics[i].isMarkEnabled = false;
                statics[i].OnClick = OnCoverClick;
            } else if(statics[i].gameObject.name == "Cover#Tutorial")
            {
                statics[i].isMarkEnabled = false;
                statics[i].OnClick = OnCoverClick;
            }
        }

        Cover[] covers = this.transform.GetComponentsInChildren<Cover>();
        for(int i = 0;i < covers.Length;++i)
        {
            // The name sets the window type; for example, Cover#2 gives the video group with the
            // 360 video type, and any unlisted name gives the invalid group.
            CoverData data = new CoverData();
            if(covers[i].gameObject.name == "Cover#1") {
                data.WinGroup = WindowGroup.WINDOW_GROUP_VIDEO;
                data.WinType = WindowType.WINDOW_TYPE_APP;
            } else if(covers[i].gameObject.name == "Cover#2") {
                data.WinGroup = WindowGroup.WINDOW_GROUP_VIDEO;
                data.WinType = WindowType.WINDOW_TYPE_360VIDEO;
            } else if(covers[i].gameObject.name == "Cover#3") {
                data.WinGroup = WindowGroup.WINDOW_GROUP_VIDEO;
                data.WinType = WindowType.WINDOW_TYPE_3DVIDEO;
            } else {
                data.WinGroup = WindowGroup.WINDOW_GROUP_INVALID;
            }
            covers[i].OnTextureLoaded = OnCoverTextureLoaded;
            covers[i].OnClick = OnPointerClick;
            covers[i].CoverData = data;
            // Uses the bytes that OnCoverTextureLoaded cached under the cover's name, so a
            // reopened window shows the image before any download.
            string _cacheKey = this.PosterCacheKey(covers[i].name);
            Texture2D tex =  ResourceManager.Instance.FindInCacheAsTexture2D(_cacheKey);
            // With no cached texture, the cover keeps its current image.
            if(tex != null)
            {
                covers[i].BGImage = tex;
            }
        }
    }

    private string PosterCacheKey(string posterName)
    {
        return "HomeTypeWindow-" + posterName;
    }

    private void OnCoverTextureLoaded(Cover _thisCover, Texture2D tex, byte[] data)
    {
        string _cacheKey = this.PosterCacheKey(_thisCover.name);
        ResourceManager.Instance.AddToCache(_cacheKey, data);
    }

    /// <summary>
    /// Handles are matched to list entries by their order under this transform. Entries beyond the
    /// number of handles are skipped. The window type comes from the handle's name, not from the
    /// server data.
    /// </summary>
    private void UpdateContent(List<CoverData> list)
    {
        // Passing true includes inactive handles, so they take part in the index pairing.
        CoverHandle[] handles = this.transform.GetComponentsInChildren<CoverHandle>(true);
        // For example, with 5 entries and 3 handles, entries 0 to 2 are set and entries 3 and 4
        // are dropped.
        for (int i = 0; i < list.Count && i < handles.Length;++i)
        {
            CoverData data = list[i];
            // Overwrites any click handler the server data carried.
            data.onclick = OnPointerClick;
            if (handles[i].gameObject.name == "Cover#1Handle")
            {
                data.WinGroup = WindowGroup.WINDOW_GROUP_VIDEO;
                data.WinType = WindowType.WINDOW_TYPE_APP;
            }
            else if (handles[i].gameObject.name == "Cover#2Handle")
            {
                data.WinGroup = WindowGroup.WINDOW_GROUP_VIDEO;
                data.WinType = WindowType.WINDOW_TYPE_360VIDEO;
            }
            else if (handles[i].gameObject.name == "Cover#3Handle")
            {
                data.WinGroup = WindowGroup.WINDOW_GROUP_VIDEO;
                data.WinType = WindowType.WINDOW_TYPE_3DVIDEO;
            }
            else
            {
                data.WinGroup = WindowGroup.WINDOW_GROUP_INVALID;
            }
            handles[i].SetCoverData(data);
        }
    }

    /// <summary>
    /// The back-key handler is always pushed, even when data is null. It checks data.WinType only
    /// when data is not null.
    /// </summary>
    protected void OnPointerClick(CoverData data)
    {
        // Looked up among the parents on each click.
        LauncherApp launchApp = GetComponentInParent<LauncherApp>();
        if (data != null)
        {
            launchApp.ActiveWindowGroup(data);
            if(data.WinType == WindowType.WINDOW_TYPE_APP)
            {
                // The path must match the scene hierarchy; if Find returns null, the following
                // SetActive call throws.
                launchApp.transform.Find("MenuLayer/Video/ListWindow/SearchEntry").gameObject.SetActive(false);
            }
        }

        // The handler captures data and launchApp. When back is pressed it shows the search entry
        // again for app-type windows and returns the result of TryReturnToLastPage.
        InputMessageCenter.Instance.PostBackKeyHandler(InputHandlerType.BackKey, () =>{
            if(data != null && data.WinType == WindowType.WINDOW_TYPE_APP)
            {
                launchApp.transform.Find("MenuLayer/Video/ListWindow/SearchEntry").gameObject.SetActive(true);
            }
            return launchApp.TryReturnToLastPage();
        });
    }

    public void LoadContent()
    {
        if (_jsonClassReq != null)
        {
            // Cancelling first stops an older reply from overwriting the newer cover data.
            _jsonClassReq.Cancel();
        }
        _jsonClassReq = ResourceManager.Instance.LoadString("http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.zenbetia.com/rom/getClass", delegate(string text, ResourceManager.HttpResponseCode ret)
        {
            if (jsonClassData(text))
            {
                UpdateContent(coverList);
            } else
            {
                Debug.Log("parsing json error!");
            }
        });
    }

    /// <summary>
    /// Parses the same header and body layout as the home page, but reads body.class. It returns
    /// true only when retStatus is 200 and at least one item is present, and the list is cleared
    /// before these checks.
    /// </summary>
    private bool jsonClassData(string json)
    {
        if(json == string.Empty || null == json)
        {
            Debug.Log("json data is null");
            return false;
        }
        coverList.Clear();
        JsonData jsonInfo = JsonMapper.ToObject(json);
        if(jsonInfo.Keys.Contains("header"))
        {
            JsonData headerInfo = jsonInfo["header"];
            if(headerInfo.Keys.Contains("retStatus") && (headerInfo["retStatus"].ToString() == "200")
                && jsonInfo.Keys.Contains("body") && jsonInfo["body"].Keys.Contains("class"))
            {
                JsonData items = jsonInfo["body"]["class"];
                if(items.Count <= 0)
                {
                    return false;
                }

                for(int index = 0; index < items.Count; ++index)
                {
                    // Each item is turned back into JSON text and mapped onto CoverData by
                    // LitJson, which matches JSON keys to CoverData members.
                    CoverData cover = JsonMapper.ToObject<CoverData>(items[index].ToJson());

                    coverList.Add(cover);
                }
                return true;
            }
        }
        return false;
    }

    protected void OnCoverClick(string cover)
    {
        if(cover == "Cover#Fota")
        {
            // The mark is set only by Update after the callback has reported a new version.
            bool isNewFota = this.transform.Find("Cover#Fota").GetComponent<StaticCover>().isMarkEnabled;
            if(isNewFota)
            {
                if (_popupWindow == null)
                {
                    // Only this path calls SetBlockClosePop(true) before opening the update popup;
                    // Update's path does not.
                    launcher.SetBlockClosePop(true);
                    _popupWindow = launcher.OpenModalPopup(fotaUpdateWindow, false, delegate() { _popupWindow = null; });
                    _popupWindow.GetComponentInChildren<FotaPopupWindow>().setOpenedPopupWindow(_popupWindow);
                    _popupWindow.GetComponentInChildren<FotaPopupWindow>().setLowBatteryCallback(delegate() {showLowBatteryPopWindow = true;});
                }
            } else
            {
                // With no new version marked, the click launches the separate updater app instead.
                SolvodexJNI.LaunchApp("com.zenbetia.fotaupdater", "FotaUpdater");
            }
        } else if(cover == "Cover#Tutorial")
        {
            // The tutorial opens only when no other popup is tracked.
            if(_popupWindow == null)
            {
                _popupWindow = launcher.OpenModalPopup(TutorialWindow, false, delegate() { _popupWindow = null; });
            }else
            {
                Debug.Log("HasPopWindow");
            }
        }
    }

    void FotaUpdateCallbackFunc(int status)
    {
        Debug.Log("fota upgrade callback " + status);
        // Status 1 raises the new-version flag; 100 and 101 are stored for Update; any other
        // status is only logged.
        if (1 == status)
        {
            newVersionChecked = true;
        } else if ((100 == status) || (101 == status)) //100:success,101:failed
        {
            upgradeResult = status;
        }
    }

    public override void sendWifiBroadcast(int connection)
    {
        // Before the first load the broadcast is skipped, because the next Update loads anyway.
        if (!m_bFirstRun)
        {
            LoadContent();
        }
    }

    public override void Close(OnClosedDelegate onClosed)
    {
        base.Close(onClosed);
        // Stops Wi-Fi broadcasts for this window after it closes.
        launcher.removeOneWifiBroadcastReceiver(this);
    }

    void OnDestroy()
    {
        // Lets the next instance load its category data again.
        m_bFirstRun = true;
    }

    protected void OnPopupCallback()
    {
        // The guard makes a second call, or a call after the slot was cleared, do nothing.
        if (_popupWindow != null)
        {
            launcher.ClosePopup(_popupWindow, null, false);
            _popupWindow = null;
        }
    }
}
