/*
 * Drives the app detail window of a store launcher: it fetches one app's JSON record, fills the
 * layout, and keeps a single action button in step with purchase, download and install state.
 * Start wires the buttons, shows the loading state and issues the detail request. The detail and
 * purchase responses then pick the button state, with bLoading keeping the detail handler from
 * overriding the purchase query. The comment tab reuses the same JSON parser and pages through the
 * cached comment list two entries at a time. Download progress arrives through a download-manager
 * callback, and install results arrive through a GUI message.
 */
using UnityEngine;
using System.Collections;
using solvodex;
using LitJson;
using ICSharpCode.SharpZipLib;
using System.Collections.Generic;

using System;

public class AppInfoWindow : PosterWindow {
    ///////////////data/////////////
    public string appInfoUrl;
    /// <summary>
    /// Index into totalCommentator of the entry shown in the first comment slot; the second slot
    /// shows the next one. It is -1 until the first comment page loads.
    /// </summary>
    private int CurrentCommentatorIndex = -1;

    /////////////UI/////////////
    public GameObject _popupGoPC;
    public float FadeTime;
    /// <summary>
    /// Found in Start; every display update writes through this layout component.
    /// </summary>
    private AppInfoLayout _Layout;

    private SolvodexUISimpleButton btnUp;
    private SolvodexUISimpleButton btnDown;
    private SolvodexUISimpleButton btnDownload;
    private SolvodexUISimpleButton btnDownloading;
    private SolvodexUISimpleButton btnInstall;
    private SolvodexUISimpleButton btnPlay;
    private SolvodexUISimpleButton btnLoading;
    /// <summary>
    /// Overlay shown over the comment area while comments load or when there are none;
    /// CommentLoadingPanel is the button inside it that carries the image and label.
    /// </summary>
    private GameObject CommentMask;
    private SolvodexUISimpleButton CommentLoadingPanel;
    public UnityEngine.Texture NoCommentPic;

    /////////////LOCAL/////////////
    private AppItemInfo _item;
    /// <summary>
    /// Comments from the last successful comment response, replaced as a whole each time a
    /// non-empty list arrives.
    /// </summary>
    private List<CommnetItemInfo> totalCommentator;
    private ResourceManager.StringRequest _buyReq;
    /// <summary>
    /// Set once the purchase query reports success and never cleared afterwards, so a bought app
    /// stays downloadable while this window lives.
    /// </summary>
    private bool _appIsBought;
    private AppDownloadCallback _appdownloadcallback;
    /// <summary>
    /// Slot 0 holds the CommentButton's normal image and slot 1 the DetailButton's. MarkHighlight
    /// uses these to restore whichever tab it un-highlights.
    /// </summary>
    Texture[] normalPicBackUp;
    Color[] OriColorBackUp;
    /// <summary>
    /// True from Start until the purchase state is known; while it is set, UpdateContent leaves the
    /// loading button in place.
    /// </summary>
    bool bLoading = false;

    /////////////QUEUE/////////////
    private ResourceManager.StringRequest _commentDataReq;
    /// <summary>
    /// Kept so that a repeated LoadContent cancels the pending detail request before starting a new
    /// one.
    /// </summary>
    private ResourceManager.StringRequest _loadAppInfoReq;

    // Use this for initialization
    protected override void Start ()
    {
        base.Start();
        normalPicBackUp = new Texture[2];
        OriColorBackUp = new Color[2];
        // Captures both tab buttons' original look before anything changes it, because
        // MarkHighlight later overwrites NormalImage and the label colour.
        var btn1 = transform.Find("AppInfoLayout").Find("CommentButton").GetComponent<SolvodexUISimpleButton>();
        normalPicBackUp[0] = btn1.NormalImage;
        OriColorBackUp[0] = btn1.LabelFontColor;
        var btn2 = transform.Find("AppInfoLayout").Find("DetailButton").GetComponent<SolvodexUISimpleButton>();
        normalPicBackUp[1] = btn2.NormalImage;
        OriColorBackUp[1] = btn2.LabelFontColor;

        // Empty placeholders so that click handlers firing before the first response read defaults
        // instead of null.
        _item = new AppItemInfo();
        totalCommentator = new List<CommnetItemInfo>();
        _appIsBought = false;
        _Layout = transform.gameObject.transform.Find("AppInfoLayout").GetComponent<AppInfoLayout>();


        /////////////updateui/////////////

        _Layout.GameScoreLabel = LocalStrings.Instance().Get(51405);
        _Layout.AppPkgSizeLabel = LocalStrings.Instance().Get(51223);
        _Layout.DownloadTimeLabel = LocalStrings.Instance().Get(33004) + ":";
        _Layout.AppSourceLabel = LocalStrings.Instance().Get(51220);
        _Layout.SummaryLabel = LocalStrings.Instance().Get(51404);
        _Layout.PriceLabel = LocalStrings.Instance().Get(51401);

        btnDownload = transform.Find("AppInfoLayout/DownloadButton").GetComponent<SolvodexUISimpleButton>();
        btnDownload.OnClick = OnClickDownload;

        btnDownloading = transform.Find("AppInfoLayout/DownloadingButton").GetComponent<SolvodexUISimpleButton>();

        btnLoading = transform.Find("AppInfoLayout/LoadingButton").GetComponent<SolvodexUISimpleButton>();
        btnLoading.LabelText = LocalStrings.Instance().Get(51430);

        btnInstall = transform.Find("AppInfoLayout/InstallButton").GetComponent<SolvodexUISimpleButton>();
        btnInstall.LabelText = LocalStrings.Instance().Get(51407);

        btnPlay = transform.Find("AppInfoLayout/PlayButton").GetComponent<SolvodexUISimpleButton>();
        btnPlay.OnClick = OnClickPlay;
        
        SolvodexUISimpleButton btnDetail = transform.Find("AppInfoLayout/DetailButton").GetComponent<SolvodexUISimpleButton>();
        btnDetail.LabelText = LocalStrings.Instance().Get(51225);
        btnDetail.OnClick = OnClickDetail;

        SolvodexUISimpleButton btnComment = transform.Find("AppInfoLayout/CommentButton").GetComponent<SolvodexUISimpleButton>();
        btnComment.LabelText = LocalStrings.Instance().Get(41325);
        btnComment.OnClick = OnClickComment;

        btnUp = transform.Find("AppInfoLayout/PageUp").GetComponent<SolvodexUISimpleButton>();
        btnUp.OnClick = OnClickPageUp;
        btnUp.gameObject.SetActive(false);

        btnDown = transform.Find("AppInfoLayout/PageDown").GetComponent<SolvodexUISimpleButton>();
        btnDown.OnClick = OnClickPageDown;
        btnDown.gameObject.SetActive(false);

        // The loading button stays up until a response handler picks the real state.
        SetButtonState(ButtonState.LOADING);
        bLoading = true;
        LoadContent();

        // CommentLoadingPanel is looked up only here, so OnClickComment bails out if this mask or
        // its button is missing.
        CommentMask = transform.Find("AppInfoLayout/NoComment").gameObject;
        if (CommentMask != null)
        {
            CommentLoadingPanel = CommentMask.GetComponentInChildren<SolvodexUISimpleButton>();
            CommentMask.SetActive(false);
        }

        _appdownloadcallback = new AppDownloadCallback(DownloadCallback);
        // Paired with the unregister in Close, so progress reports reach this window only while it
        // is open.
        AppDownloadManager.Instance().SetAppDownloadCallback(_appdownloadcallback);
        // Opens on the detail tab, which also hides the page buttons and the comment mask.
        OnClickDetail();
    }

    void OnEnable()
    {
        // Install results are handled only while the component is enabled, because OnDisable
        // removes the handler.
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.PACKAGE_INSTALL_ACT, OnAndroidActionInstall);
    }
    void OnDisable()
    {
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.PACKAGE_INSTALL_ACT, OnAndroidActionInstall);
    }

    public override void Close(OnClosedDelegate onClosed)
    {
        base.Close(onClosed);

        AppDownloadManager.Instance().UnSetAppDownloadCallback(_appdownloadcallback);
    }

    public void LoadContent()
    {
        // With no network only a tip is posted; the request below is still issued.
        if (!ResourceManager.isInternetReachable())
        {
            GUIMessageCenter.GetInstance().PostGUIMessage(new MessagePopNotification(MessageType.POP_NOTIFICATION_TIPS, LocalStrings.Instance().Get(51351), 3));
        }

        if (_loadAppInfoReq != null)
        {
            _loadAppInfoReq.Cancel();
        }
        // The response-code handler runs before the text handler, so a failed code sets the normal
        // state first and the parse result can then override it.
        _loadAppInfoReq = ResourceManager.Instance.LoadString(appInfoUrl, (text, ret) => { OnLoaddAppInfoRespose(ret); OnTextLoadedAppInfo(text); });
    }

    void OnLoaddAppInfoRespose(ResourceManager.HttpResponseCode code)
    {
        Debug.Log("OnLoaddAppInfoRespose return code: " + code);

        // On failure, falls back to the download button instead of leaving the loading state.
        if (code != ResourceManager.HttpResponseCode.R_OK)
        {
            SetButtonState(ButtonState.NORMAL);
        }
    }

    void OnTextLoadedAppInfo(string text)
    {
        // On a successful parse the fresh _item is rendered; a parse failure ends the loading
        // state so the user can still press download.
        if(jsonClassData(text))
        {
            UpdateContent(_item);
        }
        else
        {
            bLoading = false;
            SetButtonState(ButtonState.NORMAL);
            Debug.Log("parsing json error!");
        }
    }

    /// <summary>
    /// Shared by the detail and comment responses. It requires header.retStatus to equal "200",
    /// then fills _item from body.appDetail or totalCommentator from body.list. It returns false on
    /// empty input, a bad status, an empty comment list or neither body key.
    /// </summary>
    bool jsonClassData(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            Debug.Log("json data is null");
            return false;
        }
        JsonData d = JsonMapper.ToObject(json);

        if (d.Keys.Contains("header") && d["header"].Keys.Contains("retStatus") && d["header"]["retStatus"].ToString() == "200")
        {
            //show app infomation
            if (d.Keys.Contains("body") && d["body"].Keys.Contains("appDetail"))
            {
                JsonData appd = d["body"]["appDetail"];
                // Replaces the whole item, so any earlier commentatorcount is lost and taken from
                // the new record.
                _item = JsonMapper.ToObject<AppItemInfo>(appd.ToJson());
                if (appd.Keys.Contains("double") && appd["double"] != null)
                {
                    _item.szDouble = appd["double"].ToString(); //since 'double' is a keyword of c#, convert it to szDouble
                }

                //query buying info
                if(_item.ispaid != "0")
                {
                    QueryBuyInfo();
                }
                else
                {
                    bLoading = false;
                }

                return true;
            }


            //show comment info
            else if(d.Keys.Contains("body") && d["body"].Keys.Contains("list"))
            {
                {
                    JsonData list = d["body"]["list"];
                    // An empty list counts as a failure, so the previous comments and count are
                    // left untouched.
                    if (list.Count <= 0)
                    {
                        return false;
                    }

                    totalCommentator.Clear();
                    for (int i = 0; i < list.Count; i++)
                    {
                        CommnetItemInfo singleCommentatorInfo = JsonMapper.ToObject<CommnetItemInfo>(list[i].ToJson());
                        totalCommentator.Add(singleCommentatorInfo);
                    }
                    // The count comes from the parsed list, not from the server, and paging
                    // depends on it.
                    _item.commentatorcount = totalCommentator.Count;

					return true;
                }
            }
        }
        return false;
    }

    protected override void OnApplicationFocus(bool hasFocus)
    {
        Debug.Log("OnApplicationFocus :" + hasFocus.ToString());
    }

    protected override void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("OnApplicationPause :" + pauseStatus.ToString());
    }

    void UpdateContent(AppItemInfo data)
    {
        // The cover is fetched asynchronously and may arrive after the rest of the layout.
        if (!string.IsNullOrEmpty(data.cover))
        {
            SetBGImage(data.cover);
        }
        _Layout.GameTitle = data.title.Trim(); //去除游戏介绍前后的空格


        //star
        if (data.score < 0)
        {
            data.score = 0.0d;
        }
        if (data.score > 5)
        {
            data.score = 5.0d;
        }
        string starPath = "windows/App/stars/star-" + ((int)data.score).ToString();
        object obj = Resources.Load(starPath);
        Texture2D texScore = obj as Texture2D;
        _Layout.GameScore = texScore;

        _Layout.PriceNumber = data.price;

        _Layout.AppPkgSize = data.size;

        _Layout.DownloadTime = data.downloadnum;

        _Layout.AppSource = data.source;

        _Layout.SummaryContent = data.content.Trim();//去除游戏介绍前后的空格
        List<Texture2D> listTexture = new List<Texture2D>();
        listTexture.Add(Resources.Load("windows/App/icon_single_sel") as Texture2D);
        listTexture.Add(Resources.Load("windows/App/icon_two_sel") as Texture2D);
        listTexture.Add(Resources.Load("windows/App/icon_head_sel") as Texture2D);
        listTexture.Add(Resources.Load("windows/App/icon_touch_sel") as Texture2D);
        //controller icon
        if (!string.IsNullOrEmpty(data.single) && data.single == "1")
        {
            _Layout.ImageGameControlerIconI = listTexture[0];
        }

        if (!string.IsNullOrEmpty(data.szDouble) && data.szDouble == "1")
        {
            _Layout.ImageGameControlerIconII = listTexture[1];
        }

        if (!string.IsNullOrEmpty(data.head) && data.head == "1")
        {
            _Layout.ImageGameControlerIconIII = listTexture[2];
        }

        if (!string.IsNullOrEmpty(data.touch) && data.touch == "1")
        {
            _Layout.ImageGameControlerIconIV = listTexture[3];
        }

        _Layout.ComposeDetail();

        AppDownloadManager mgr = AppDownloadManager.Instance();
        // A download already queued in the manager takes priority over the loading flag; otherwise
        // the normal state is shown only once the purchase check has finished.
        if (mgr.IsDownloading(data.id))
        {
            SetButtonState(ButtonState.DOWNLOADING);
            UpdateSpeed();
        }
        else
        {
            if(!bLoading)
                SetButtonState(ButtonState.NORMAL);
        }
    }

    void SetBGImage(string url)
    {
        ResourceManager.Instance.LoadTexture(
            url,
            delegate(Texture2D tex)
            {
                // The texture can arrive after the window is torn down, so a missing layout drops
                // it.
                if (_Layout == null)
                {
                    return;
                }
                _Layout.ImageCover = tex;
            }, 3);
    }

    void SetCommentatorIcon(string url, int commentatorIndex)
    {
        ResourceManager.Instance.LoadTexture(
           url,
           delegate(Texture2D tex)
           {
               // Slot 1 and slot 2 map to the two commentator icons; any other slot number is
               // ignored.
               if (commentatorIndex == 1)
               {
                   _Layout.ImageCommentatorIconI = tex;
               }
               else if (commentatorIndex == 2)
               {
                   _Layout.ImageCommentatorIconII = tex;
               }
           }, 3);
    }

    #region button logic
    void OnClickComment()
    {
        // Needs the mask, its inner button and the fallback picture, all of which are used in the
        // response handler.
        if(CommentMask == null || NoCommentPic == null || CommentLoadingPanel == null) 
        {
            Debug.Log("sth wrong");
            return;
        }

        MarkHighlight(1);

        // Takes the query string of appInfoUrl; if there is no "?", IndexOf returns -1 and the
        // whole URL is used. For example, "…?id=42" yields "id=42", which follows "app" below to
        // form "appid=42".
        string txt = appInfoUrl.Substring(appInfoUrl.IndexOf("?") + 1);

        string url = "http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.vrstore.example/user/getCmtList?app" + txt + "&pageindex";


        // Covers the comment area until the response arrives when no comments are cached yet.
        if(_item.commentatorcount == 0)
        {
            CommentMask.SetActive(true);
        }

        if (_commentDataReq != null)
        {
            _commentDataReq.Cancel();
        }
        _commentDataReq = ResourceManager.Instance.LoadString(
            url,
            delegate(string text, ResourceManager.HttpResponseCode ret)
            {
                // On success the index resets to 0 and slots 1 and 2 show entries 0 and 1; with a
                // single comment only slot 1 is refreshed.
                if (jsonClassData(text))
                {
                    if (_item.commentatorcount == 0)
                    {
                        CommentLoadingPanel.NormalImage = NoCommentPic;
                        CommentLoadingPanel.LabelText = LocalStrings.Instance().Get(51432);
                    }
                    else
                    {
                        CommentMask.SetActive(false);
                        if(_item.commentatorcount >= 1)
                        {
                            CurrentCommentatorIndex = 0;
                            UpdateCommentator(0,1);
                        }

                        if(_item.commentatorcount >= 2)
                        {
                            UpdateCommentator(1,2);
                        }
                    }
                }
                else
                {
                    CommentLoadingPanel.NormalImage = NoCommentPic;
                    CommentLoadingPanel.LabelText = LocalStrings.Instance().Get(51432);
                }
            });

        // The page buttons and comment layout appear at once, before the response arrives.
        btnUp.gameObject.SetActive(true);
        btnDown.gameObject.SetActive(true);
        _Layout.ComposeComment();
    }

    void OnClickDetail()
    {
        MarkHighlight(0);

        btnUp.gameObject.SetActive(false);
        btnDown.gameObject.SetActive(false);
        _Layout.ComposeDetail();

        if (CommentMask != null) {
            CommentMask.SetActive(false);
        }
    }

    /// <summary>
    /// Index 0 highlights the detail tab and restores the comment tab from backup slot 0; index 1
    /// does the reverse using slot 1. The highlighted tab takes its HighlightImage as its normal
    /// image and its destination text colour.
    /// </summary>
    void MarkHighlight(int index)
    {
        string del = string.Empty;
        string add = string.Empty;
        if (index == 0)
        {
            del = "DetailButton";
            add = "CommentButton";
        }
        else
            if (index == 1)
            {
                del = "CommentButton";
                add = "DetailButton";
            }

        var btn = transform.Find("AppInfoLayout").Find(del).GetComponent<SolvodexUISimpleButton>();
        Texture temp = btn.HighlightImage;
        btn.NormalImage = temp;
        btn.OriginTextColor = btn.DestTextColor;
        btn.LabelFontColor = btn.DestTextColor;

        btn = transform.Find("AppInfoLayout").Find(add).GetComponent<SolvodexUISimpleButton>();
        btn.NormalImage = normalPicBackUp[index];
        btn.OriginTextColor = OriColorBackUp[index];
        btn.LabelFontColor = OriColorBackUp[index];
    }

    void OnClickDownload()
    {
        //alipay
        if (_appIsBought || _item.ispaid == "0")
        {
            StartDownloadItem();
            SolvodexJNI.OnEvent("app_dl", _item.title);
        }
        else
        {
            GotoAliPay();
        }
    }

    void StartDownloadItem()
    {
        // The button switches to progress before queuing, so the label shows the manager's current
        // percentage for this id.
        SetButtonState(ButtonState.DOWNLOADING);
        UpdateSpeed();

        AppFileInfo afi = new AppFileInfo();
        afi.id = _item.id;
        afi.name = _item.title;
        // Counters start at zero for a fresh queue entry.
        afi.totalnum = afi.downloadnum = 0;
        afi.apkName = _item.packagename;
        AppDownloadManager.Instance().AddDownLoadList(afi);
    }

    void OnClickPlay()
    {
        SolvodexJNI.LaunchApp(_item.packagename, _item.title);
    }

    void OnClickPageDown()
    {
        // Moves a two-entry window down by one. It is allowed only while the first slot index
        // stays at or below count-2, so the second slot stays in range; for example, with 5
        // comments the index stops at 3, and a further press is undone.
        CurrentCommentatorIndex += 1;
        if (CurrentCommentatorIndex <= _item.commentatorcount - 2)
        {
            UpdateCommentator(CurrentCommentatorIndex,1);
            UpdateCommentator(CurrentCommentatorIndex + 1,2);
        }
        else
        {
            CurrentCommentatorIndex -= 1;
        }
    }

    void OnClickPageUp()
    {
        // Moves up by one and undoes the step if the index would drop below 0; the second slot
        // then shows index+1.
        CurrentCommentatorIndex -= 1;
        if (CurrentCommentatorIndex >= 0)
        {
            UpdateCommentator(CurrentCommentatorIndex,1);
            UpdateCommentator(CurrentCommentatorIndex + 1,2);
        }
        else
        {
            CurrentCommentatorIndex += 1;
        }
    }
    #endregion

    void UpdateCommentator(int index, int commentatorIndex)
    {
        // Fields that are empty keep whatever the slot showed before, so a nameless comment can
        // display the previous name.
        CommnetItemInfo singleCommentatorInfo = totalCommentator[index];

        if (commentatorIndex == 1)
        {
            if (!string.IsNullOrEmpty(singleCommentatorInfo.nickname))
            {
                _Layout.CommentatorNameI = singleCommentatorInfo.nickname;
            }

            if (!string.IsNullOrEmpty(singleCommentatorInfo.content))
            {
                _Layout.CommentatorContentI = singleCommentatorInfo.content;
            }

            if (!string.IsNullOrEmpty(singleCommentatorInfo.avatar))
            {
                SetCommentatorIcon(singleCommentatorInfo.avatar,1);
            }
        }
        else if(commentatorIndex == 2)
        {
            if (!string.IsNullOrEmpty(singleCommentatorInfo.nickname))
            {
                _Layout.CommentatorNameII = singleCommentatorInfo.nickname;
            }

            if (!string.IsNullOrEmpty(singleCommentatorInfo.content))
            {
                _Layout.CommentatorContentII = singleCommentatorInfo.content;
            }

            if (!string.IsNullOrEmpty(singleCommentatorInfo.avatar))
            {
                SetCommentatorIcon(singleCommentatorInfo.avatar, 2);
            }
        }
        else
        {
            return;
        }
    }

    void QueryBuyInfo()
    {
        // Cancels an earlier pending purchase query before issuing a new one.
        if (_buyReq != null)
        {
            _buyReq.Cancel();
        }

        string url = "http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.vrstore.example/order/isUserBuyApp?appid=" + _item.id;
        url += "&userid=USER_ID&sessid=SESSION_ID&timestamp=1482390153&accesstoken=ACCESS_TOKEN&version=1.3.17&client=launcher";
        // As with the detail request, the code handler runs before the text handler.
        _buyReq = ResourceManager.Instance.LoadString(url, (text, ret) => { OnGetBuyInfoResponse(ret); OnTextLoadedBuyInfo(text); });
    }

    void OnTextLoadedBuyInfo(string text)
    {
        // Whatever the purchase result, this handler sets the final button: downloading if the
        // manager has the id, play if a matching package is installed, otherwise download.
        jsonBuyInfoData(text);
        bLoading = false;
        if (AppDownloadManager.Instance().IsDownloading(_item.id))
        {
            SetButtonState(ButtonState.DOWNLOADING);
            UpdateSpeed();
        }
        else
        {
            if(IsExist(_item.packagename))
            {
                SetButtonState(ButtonState.PLAY);
            }
            else
            {
                SetButtonState(ButtonState.NORMAL);
            }
        }
    }

    void OnGetBuyInfoResponse(ResourceManager.HttpResponseCode code)
    {
        Debug.Log("OnGetBuyInfoResponse code:" + code);
        // Ends the loading phase even on failure; OnTextLoadedBuyInfo then runs and decides the
        // button.
        bLoading = false;
        if (code != ResourceManager.HttpResponseCode.R_OK)
        {
            SetButtonState(ButtonState.NORMAL);
        }
    }

    void GotoAliPay()
    {
        Debug.Log("enter GotoAliPay");
        // The app id is URL-escaped, and the page opens in an external browser process rather than
        // inside the app.
        string url = "http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.vrstore.example/order/alipay?appid=" + Uri.EscapeDataString("" + _item.id);
        url += "&userid=USER_ID&sessid=SESSION_ID";

        System.Diagnostics.Process.Start("chrome.exe", url);
    }

    void jsonBuyInfoData(string jsonData)
    {
        if (string.IsNullOrEmpty(jsonData))
        {
            Debug.Log("json data is null");
            return;
        }
        JsonData d = JsonMapper.ToObject(jsonData);

        // Only a "200" retStatus marks the app bought; any other answer leaves the flag unchanged.
        if (d.Keys.Contains("header") && d["header"].Keys.Contains("retStatus") && d["header"]["retStatus"].ToString() == "200")
        {
            _appIsBought = true;
        }
    }

    void SendToDataShare()
    {
        string url = "http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.vrstore.example/datasharing/addDatasharing?";
        url += "userid=";
        url += AccountManager.Instance._id;
        url += "&sessid=";
        url += AccountManager.Instance._sessionid;
        url += "&appid=";
        url += _item.id;

        // The response is ignored; the request is fire-and-forget.
        ResourceManager.Instance.LoadString(
            url,
            delegate(string str, ResourceManager.HttpResponseCode ret)
            {
            });
    }

    /// <summary>
    /// Hides all five action buttons, then shows the one matching the state; for any state not
    /// listed, all stay hidden.
    /// </summary>
    void SetButtonState(ButtonState state)
    {
        btnDownload.gameObject.SetActive(false);
        btnDownloading.gameObject.SetActive(false);
        btnInstall.gameObject.SetActive(false);
        btnPlay.gameObject.SetActive(false);
        btnLoading.gameObject.SetActive(false);
        switch (state)
        {
            case ButtonState.NORMAL:
                btnDownload.gameObject.SetActive(true);
                break;
            case ButtonState.DOWNLOADING:
                btnDownloading.gameObject.SetActive(true);
                break;
            case ButtonState.INSTALLING:
                btnInstall.gameObject.SetActive(true);
                break;
            case ButtonState.PLAY:
                btnPlay.gameObject.SetActive(true);
                break;
            case ButtonState.LOADING:
                btnLoading.gameObject.SetActive(true);
                break;
        }
    }

    bool IsExist(string pkgname)
    {
        if(string.IsNullOrEmpty(pkgname))
        {
            return false;
        }

        // Refreshes the installed-app list on every call before scanning it.
        ApplicationManager.InitAppList();
        int num = ApplicationManager.GetAppNum();
        for (int i = 0; i < num; i++)
        {
            // A substring match, so a package name contained in a longer installed name also
            // counts; for example, "com.a" matches "com.abc".
            if (ApplicationManager.GetPackageName(i).IndexOf(pkgname) != -1)
                return true;
        }
        return false;
    }

    void DownloadCallback(AppFileInfo info, AppDownloadAction state)
    {
        // The manager reports every download, so events for other app ids are ignored.
        if (_item.id == info.id)
        {
            if (state == AppDownloadAction.UPDATE_CONFIG)
            {
                UpdateSpeed();
            }
            else if (state == AppDownloadAction.DOWNLOAD_ALL_FINISHED)
            {
                SetButtonState(ButtonState.INSTALLING);
            }
        }
    }

    void UpdateSpeed()
    {
        AppDownloadManager mgr = AppDownloadManager.Instance();
        int progress = mgr.GetProgress(_item.id);
        // Formats the manager's percentage as the button label; for example, 37 becomes "37%".
        btnDownloading.LabelText = string.Format("{0}%", progress);
    }

    void OnAndroidActionInstall(MessageBase message)
    {
        MessageHandlePackage info = (MessageHandlePackage)message;
        Debug.Log("OnAndroidActionInstall " + info.pkgName + "," + info.returnCode);
        // The install message can be about any package; only this window's app updates the button
        // and shows the tip.
        if (info.pkgName == _item.packagename)
        {
            PopupTips wPopupTips = transform.Find("AppInfoLayout/CollectionTips").GetComponent<PopupTips>();
            wPopupTips.gameObject.SetActive(true);
            TipsData td = new TipsData();
            // When the tip times out, its callback starts the fade.
            td.showtime = 1000; //fake; we need to wait for a while
            td._OnTipsDisappear = () =>
            {
                StartCoroutine(fadeout(FadeTime));
            };
            // A return code of 1 means the install succeeded and the play button is shown; any
            // other code falls back to download.
            if (info.returnCode == 1)
            {
                SetButtonState(ButtonState.PLAY);
                td.title = LocalStrings.Instance().Get(51428);
            }
            else
            {
                SetButtonState(ButtonState.NORMAL);
                td.title = LocalStrings.Instance().Get(114);
            }

            // Fully opaque before assigning the data, in case a previous fade left them lower.
            wPopupTips.bgTransparency = 1.0f;
            wPopupTips.titileTransparency = 1.0f;
            wPopupTips.TipsData = td;
        }
    }

    IEnumerator fadeout(float durationTime)
    {
        // Fades the tip's background and title linearly from 1 to 0 over durationTime seconds, one
        // step per frame. For example, with 0.5 s at 60 fps it takes about 30 frames; the ratio is
        // clamped so the last frame never goes below 0.
        float time = 0;
        PopupTips _poptips = transform.Find("AppInfoLayout/CollectionTips").GetComponent<PopupTips>();
        while(time <= durationTime)
        {
            time += Time.deltaTime;
            float t = Mathf.Clamp(time / durationTime, 0, 1);
          
            _poptips.bgTransparency = 1 - t;
            _poptips.titileTransparency = 1 - t;
            _poptips.MarkContentDirty(true);
            yield return null;
        }
        // Restores full opacity before hiding, so the next tip starts visible.
        _poptips.bgTransparency = 1.0f;
        _poptips.titileTransparency = 1.0f;
        _poptips.gameObject.SetActive(false);
    }

    protected void OnPopupGoPersonCenterClick(bool yesno)
    {
        // Closes the current popup; when yesno is true, a second ClosePopup call follows.
        transform.GetComponentInParent<LauncherApp>().ClosePopup(null, null, false);
        if (yesno)
        {
            transform.GetComponentInParent<LauncherApp>().ClosePopup(null, null, false);
        }
    }
}
