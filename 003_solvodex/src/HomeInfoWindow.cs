/*
 * Fills the home page posters from a launcher list fetched over HTTP, and steps through the
 * first-run guide popups. The static m_bFirstRun flag makes the first Update load the content
 * once, and OnDestroy resets the flag. Wi-Fi broadcasts reload the content only after that first
 * load. A reply is parsed by jsonLauncherData into homedataList, then UpdateContent hands each
 * entry to a poster with OnPosterClick as its click handler. Guide messages arrive through the GUI
 * message center while the object is enabled and go to ResponseGuideWindow, which chains the guide
 * popups through the shared _popupWindow slot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using solvodex;
using LitJson;

public class HomeInfoWindow : PosterWindow
{
    public GameObject objVideoInfo;
    public GameObject objAppInfo;
    public GameObject objHelloWorld;
    public GameObject objGuideWifi;
    public GameObject objGuideBinding;

    /// <summary>
    /// Holds the popup this window last opened; the close callbacks set it back to null, so a null
    /// value means no popup is tracked.
    /// </summary>
    private GameObject _popupWindow = null;
    private LauncherApp app;

    /// <summary>
    /// Shared-preferences file and key where SetRuntime stores 1 once the guide is finished;
    /// CheckRuntime reads the same pair back.
    /// </summary>
    private const string _runtimeFileName = "dpnruntimeinfo";
    private const string _runtimeKey = "runonce";

    /// <summary>
    /// Static, so it is shared by every instance of this class: it is true until an Update has
    /// started a load, and OnDestroy sets it true again.
    /// </summary>
    static private bool m_bFirstRun = true;

    /// <summary>
    /// The pending request, kept so that a newer LoadContent can cancel it.
    /// </summary>
    private ResourceManager.StringRequest _launcherJsonReq = null;

    List<PosterData> homedataList = new List<PosterData>();

    protected override void Start()
    {
        base.Start();
        // Looked up among the parents once; Close unregisters through this same reference, so
        // Start must run before Close.
        app = this.transform.GetComponentInParent<LauncherApp>();
        app.addOneWifiBroadcastReceiver(this);
    }

    private string PosterCacheKey(string posterName)
    {
        // The prefix keeps these keys apart from HomeTypeWindow's; for example, poster "P1" gives
        // "HomeInfoWindow-P1".
        return "HomeInfoWindow-" + posterName;
    }

    private void OnPostTextureLoaded(Poster _thisPoster, Texture2D tex, byte[] data)
    {
        string _cacheKey = this.PosterCacheKey(_thisPoster.name);
        // Caches the raw downloaded bytes under the poster's key, not the Texture2D itself.
        ResourceManager.Instance.AddToCache(_cacheKey, data);
    }

    protected override void Update()
    {
        base.Update();
        // Because the flag is static, only the first Update after a start or reset triggers the
        // load, even with several instances alive.
        if(m_bFirstRun)
        {
            LoadContent();
            m_bFirstRun = false;
        }
    }

    void OnEnable()
    {
        // Paired with OnDisable, so OnMessage receives guide messages only while this object is
        // enabled.
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.GUIDE_SEQUENCE, OnMessage);
    }

    void OnDisable()
    {
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.GUIDE_SEQUENCE, OnMessage);
    }

    void OnMessage(MessageBase message)
    {
        // The cast expects every GUIDE_SEQUENCE message to be a GuideSequenceMessage; any other
        // type throws InvalidCastException.
        GuideSequenceMessage msg = (GuideSequenceMessage)message;
        this.ResponseGuideWindow(msg.win);
    }

    /// <summary>
    /// Posters are paired with list entries by index. Posters past the end of the list are left as
    /// they are, and extra entries are ignored.
    /// </summary>
    private void UpdateContent(List<PosterData> list)
    {
        for (int i = 0; i < GetPosterArray().Length && i < list.Count; ++i)
        {
            PosterByIndex(i).PosterData = list[i];
            PosterByIndex(i).OnClick = OnPosterClick;
        }
    }

    protected void OnPosterClick(PosterData data)
    {
        // Poster data of any other type is ignored, so the click does nothing.
        if(data is HomeItemData)
        {
            HomeItemData imgItem = (HomeItemData)data;
            if(imgItem.IsMovie)
            {
                // The close delegate clears the slot, so later guide steps see that no popup is
                // open.
                this._popupWindow = app.OpenPopupVideoInfo(objVideoInfo, imgItem.ContentUrl, delegate() { _popupWindow = null; });
            }
            else
            {
                this._popupWindow = app.OpenPopupAppInfo(objAppInfo, imgItem.ContentUrl, delegate() { _popupWindow = null; });
            }
        }
    }

    public void LoadContent()
    {
        if (_launcherJsonReq != null)
        {
            // Cancelling first stops an older, slower reply from overwriting the newer content.
            _launcherJsonReq.Cancel();
        }
        // The callback ignores the response code and decides only from the body text; an empty or
        // null body makes jsonLauncherData return false, which is logged.
        _launcherJsonReq = ResourceManager.Instance.LoadString("http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.zenbetia.com/rom/getLauncher", delegate(string text, ResourceManager.HttpResponseCode ret)
        {
            if (jsonLauncherData(text))
            {
                UpdateContent(homedataList);
            }else
            {
                Debug.Log("parsing json error!");
            }
        });
    }

    /// <summary>
    /// Returns true only when header.retStatus is 200 and body.launcher holds at least one item.
    /// The list is cleared before anything else is checked, so on a false result the list is empty
    /// or partly filled, but UpdateContent is not called and the posters keep their old data.
    /// </summary>
    private bool jsonLauncherData(string json)
    {
        if(json == string.Empty || null == json)
        {
            Debug.Log("json data is null");
            return false;
        }
        homedataList.Clear();

        // Text that is not valid JSON makes JsonMapper.ToObject throw, so it never reaches the
        // false returns below.
        JsonData jsonInfo = JsonMapper.ToObject(json);
        if (jsonInfo.Keys.Contains("header"))
        {
            JsonData headerInfo = jsonInfo["header"];
            // retStatus is compared as text, so a number 200 and a string "200" both pass.
            if (headerInfo.Keys.Contains("retStatus") && (headerInfo["retStatus"].ToString() == "200") &&
                jsonInfo.Keys.Contains("body") && jsonInfo["body"].Keys.Contains("launcher"))
            {
                JsonData items = jsonInfo["body"]["launcher"];
                if (items.Count <= 0)
                {
                    return false;
                }
                for (int index = 0; index < items.Count; ++index)
                {
                    HomeItemData poster = new HomeItemData();
                    JsonData item = items[index];
                    if (item.Keys.Contains("title"))
                    {
                        poster.ImageText = item["title"].ToString();
                    }
                    if (item.Keys.Contains("url"))
                    {
                        poster.ContentUrl = item["url"].ToString();
                    }
                    // Any datatype other than "movie", such as "app", gives false; an item with no
                    // datatype keeps HomeItemData's default.
                    if (item.Keys.Contains("datatype"))
                    {
                        if (item["datatype"].ToString() == "movie")
                        {
                            poster.IsMovie = true;
                        }
                        else
                        {
                            poster.IsMovie = false;
                        }
                    }
                    if (item.Keys.Contains("images"))
                    {
                        // Takes the text of the images value as the single image URL.
                        poster.ImageUrl = item["images"].ToString();
                    }
                    homedataList.Add(poster);
                }
                return true;
            }
        }
        return false;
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
        app.removeOneWifiBroadcastReceiver(this);
    }

    private bool CheckRuntime()
    {
        Debug.Log("Enter CheckRuntime");
        int ret = SolvodexJNI.SharedPreferencesGetInt(_runtimeFileName, _runtimeKey);
        Debug.Log("firstrunning value:" + ret);
        // Only the exact value 1, which SetRuntime writes, counts as having run.
        if (ret == 1)
        {
            return true;
        }

        return false;
    }

    private void SetRuntime()
    {
        Debug.Log("Setruntime to file");
        SolvodexJNI.SharedPreferencesSetInt(_runtimeFileName, _runtimeKey, 1);
    }

    void ResponseGuideWindow(GuideSequence winid)
    {
        Debug.Log("GuideWindowAction, id " + winid.ToString());
        // The hello window is followed by the Wi-Fi guide, and a connection made there by the
        // binding guide. Skipping the Wi-Fi guide or finishing the binding guide clears the input
        // handler stack and records the run flag, so the guide is treated as done.
        if (winid == GuideSequence.HELLOWORLD_WINDOW)
        {
            app.ClosePopup(_popupWindow, null, true);
            _popupWindow = app.OpenModalPopup(objGuideWifi, true, null);

        } else if ((winid == GuideSequence.GUIDEWIFI_WINDOW_SKIP) || (winid == GuideSequence.BINDING_WINDOW))
        {
            app.ClosePopup(_popupWindow, null, false);
            InputMessageCenter.Instance.ClrHandlerStack();
            _popupWindow = null;
            SetRuntime();

        } else if (winid == GuideSequence.GUIDEWIFI_WINDOW_CONTINUE)
        {
            app.ClosePopup(_popupWindow, null, true);
            _popupWindow = app.OpenModalPopup(objGuideBinding, true, null);
        }
    }

    void OnDestroy()
    {
        // Lets the next instance of this window load its content again in its first Update.
        m_bFirstRun = true;
    }
}
