/*
 * Shows the user's cloud app list as a paged scroller with three icons per row, and lets the user
 * launch, download or uninstall each app. Update fires QueryApplist once after each enable; the
 * HTTP reply goes to ParseItemList, which fills _appdata, sets the row count and reloads the
 * scroller. When a row being drawn reaches an unfilled slot, GetCloudAppData asks BrowseNextPage
 * for the next server page and pauses scrolling until that page has been parsed. Download, install
 * and uninstall events come back through callbacks and GUI messages, which show tips and refresh
 * the visible rows.
 */
using UnityEngine;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using EnhancedUI;
using MiniJSON;
using System;
using solvodex;

class CloudAppScrollControl : MonoBehaviour, IEnhancedScrollerDelegate
{
    /// <summary>
    /// Set in Start and never cleared, so it keeps pointing at the last instance that started.
    /// </summary>
    public static CloudAppScrollControl instance = null;
    public EnhancedScroller myScroller;
    public CloudAppIconX3 cellviewPrefab;
    /// <summary>
    /// GetCloudAppData and the row-count calculation in ParseItemList both depend on rows of three;
    /// the row count passes a literal 3, so change both together.
    /// </summary>
    private const int ITEMS_PER_ROW = 3;
    private PageTurn _pageturn;
    /// <summary>
    /// Slot 0 is Delete, slot 1 is Local and slot 2 is Finish. ShowDeleteIcon keeps exactly one of
    /// slots 0 and 2 enabled.
    /// </summary>
    private SolvodexUISimpleButton[] _button;
    private SolvodexUIRawImage _nodate;
    private AppDownloadCallback _appdownloadcallback;
    /// <summary>
    /// Sized to the server's total app count when page 1 arrives; later pages fill their own slots,
    /// so null entries mark apps whose page has not been fetched yet.
    /// </summary>
    private CloudAppIconData[] _appdata;
    /// <summary>
    /// Package names whose download finished and whose install result is still pending. An install
    /// message is handled only for names in this list, and tapping a listed app shows the download
    /// tip instead of downloading again.
    /// </summary>
    private List<string> _pkglist;
    /// <summary>
    /// Delete mode: when true, tapping an installed app asks to uninstall it instead of launching
    /// it.
    /// </summary>
    private bool _delete;
    /// <summary>
    /// Set on every enable and consumed by the next Update, so the list is queried once per
    /// activation.
    /// </summary>
    private bool _update;
    /// <summary>
    /// Kept between requests so BrowseNextPage can rewrite its pageindex parameter for later pages.
    /// </summary>
    private string _url;
    /// <summary>
    /// Number of items on server page 1, used as the page size when mapping server pages to
    /// _appdata slots.
    /// </summary>
    private int _cacheSize;
    /// <summary>
    /// Number of scroller rows (cells), not server pages.
    /// </summary>
    private int _pagecount;
    private int _appnum;
    private int _svrpagecount;
    private int _svrcurpage;
    private string _curpackage;
    public GameObject _yesnoPopup;
    public GameObject _waitingPopup;
    public GameObject _tipsPopup;
    /// <summary>
    /// The one popup this control has open, if any; each popup's close callback resets it to null
    /// so it is never closed twice.
    /// </summary>
    private GameObject _popWindow = null;
    /// <summary>
    /// The request in flight, cancelled before a new one starts so only the latest reply gets
    /// parsed.
    /// </summary>
    private ResourceManager.StringRequest _itemListReq = null;

    private enum TipsForm
    {
        SYSTEM_APP = 0,
        DOWNLOADLIST_FULL = 1,
        DOWNLOAD_APP = 2,
        INSTALL_APP_SUCCESS = 3,
        UNINSTALL_APP_SUCCESS = 4,
        INSTALL_APP_FAILED = 5,
        UNINSTALL_APP_FAILED = 6
    }

    /// <summary>
    /// Unity runs OnEnable before the first Start, so the download callback is registered here for
    /// the first activation; later activations register it in OnEnable.
    /// </summary>
    protected virtual void Start()
    {
        _pkglist = new List<string>();
        _button = new SolvodexUISimpleButton[3];

        _pageturn = GetComponentInChildren<PageTurn>();
        _pageturn.OnPage = OnChangePage;

        _nodate = transform.Find("nodata").GetComponent<SolvodexUIRawImage>();
        _nodate.enabled = false;

        _button[0] = transform.Find("Delete").GetComponent<SolvodexUISimpleButton>();
        _button[0].OnClick = OnDeleteClick;

        _button[1] = transform.Find("Local").GetComponent<SolvodexUISimpleButton>();
        _button[1].OnClick = OnLocalAppClick;

        _button[2] = transform.Find("Finish").GetComponent<SolvodexUISimpleButton>();
        _button[2].OnClick = OnFinishClick;
        _button[2].enabled = false;
         
        _appdownloadcallback = new AppDownloadCallback(DownloadCallback);
        AppDownloadManager.Instance().SetAppDownloadCallback(_appdownloadcallback);
         
        myScroller.Delegate = this;
        myScroller.gameObject.SetActive(true);
        instance = this;
    }

    /// <summary>
    /// Resets delete mode and paging each time the panel is shown; the actual query waits for
    /// Update because _update is set here.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (myScroller != null)
        {
            myScroller.gameObject.SetActive(true);
        }

        if (_appdownloadcallback != null)
        {
            AppDownloadManager.Instance().SetAppDownloadCallback(_appdownloadcallback);
        }

        _delete = false;
        _update = true;
        _cacheSize = 0;
        _pagecount = 0;

        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.PACKAGE_INSTALL_ACT, OnAndroidActionInstall);
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.PACKAGE_UNINSTALL_ACT, OnAndroidActionUnInstall);
    }

    /// <summary>
    /// Clears all cell views and leaves the Delete button showing, so the next enable starts from a
    /// blank list.
    /// </summary>
    protected virtual void OnDisable()
    {
        myScroller.gameObject.SetActive(false);
        myScroller.ClearAll();
        _nodate.enabled = false;
        ShowDeleteIcon(true);

        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.PACKAGE_INSTALL_ACT, OnAndroidActionInstall);
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.PACKAGE_UNINSTALL_ACT, OnAndroidActionUnInstall);

        if (_appdownloadcallback != null)
        {
            AppDownloadManager.Instance().UnSetAppDownloadCallback(_appdownloadcallback);
        }
    }

    /// <summary>
    /// Returns the row count; it stays 0 until the first page is parsed.
    /// </summary>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return _pagecount;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every row reports the same fixed size.
        return 199;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // The cell view is fetched even when dataIndex is out of range and is then returned
        // without new data.
        CloudAppIconX3 cellView = scroller.GetCellView(cellviewPrefab) as CloudAppIconX3;
        if (dataIndex < _pagecount)
        {
            // This call may also start loading the next server page as a side effect.
            SmallList<CloudAppIconData> data = GetCloudAppData(dataIndex);
            if (cellView != null)
                StartCoroutine(cellView.SetAppsData(data, dataIndex, _delete));
        }
         
        return cellView;
    }

    /// <summary>
    /// Collects up to three loaded items for a row and gives each item the shared click handler. It
    /// stops at the first null slot, which means that part of the data has not been fetched yet.
    /// Example: with a page size of 20, row 7 starts at index 21; if _appdata[21] is null,
    /// GenerateCurrServerPage(22, 20) gives 2, so server page 2 is requested.
    /// </summary>
    public SmallList<CloudAppIconData> GetCloudAppData(int dataIndex)
    {
        SmallList<CloudAppIconData> list = new SmallList<CloudAppIconData>();
        bool empty = false;
        int index = dataIndex * ITEMS_PER_ROW;
        for (int i = 0; i < ITEMS_PER_ROW; i++)
        {
            // Indexes past the end of the array are skipped, so the last row can hold fewer than
            // three items.
            if (index < _appdata.Length)
            {
                if (_appdata[index] != null)
                {
                    _appdata[index].onclick = OnAppClick;
                    list.Add(_appdata[index]);
                }
                else
                {
                    empty = true;
                    break;
                }
            }
            index++;
        }

        if (empty == true)
        {
            int pagenum = GenerateCurrServerPage(index + 1, _cacheSize);

            // Pages past the server's page count are never requested.
            if ( pagenum <= _svrpagecount )
            {
                // ScrollPause guards against repeat requests while the scroller redraws rows;
                // ParseItemList clears it when any reply arrives.
                if (myScroller.ScrollPause == false)
                {
                    BrowseNextPage(pagenum);
                    myScroller.ScrollPause = true;
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Division rounded up: 22 items over pages of 20 gives 1 remainder 2, so the result is 2.
    /// </summary>
    private int GenerateCurrServerPage(int number, int size)
    {
        int result = number / size;
        return number % size == 0 ? result : result + 1;
    }

    private void OnAndroidActionInstall(MessageBase message)
    {
        MessageHandlePackage msg = (MessageHandlePackage)message;

        Debug.Log("OnAndroidActionInstall " + msg.pkgName + "," + msg.returnCode);

        // Install results for packages this panel did not download are ignored.
        if (!_pkglist.Exists(key => key == msg.pkgName))
        {
            return;
        }

        _pkglist.Remove(msg.pkgName);

        // A return code of 1 counts as success; any other code is shown to the user in the failure
        // tip.
        if (msg.returnCode == 1)
        {
            Tips(TipsForm.INSTALL_APP_SUCCESS);
            myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.NORMAL);
        }
        else
        {
            Tips(TipsForm.INSTALL_APP_FAILED, msg.returnCode);
        }
    }

    /// <summary>
    /// Uninstall results are not filtered by package, so any uninstall message reaching this
    /// handler shows a tip.
    /// </summary>
    private void OnAndroidActionUnInstall(MessageBase message)
    {
        MessageHandlePackage msg = (MessageHandlePackage)message;

        Debug.Log("OnAndroidActionUnInstall " + msg.pkgName + "," + msg.returnCode);

        if (msg.returnCode == 1)
        {
            // Closes the waiting popup opened by OnPopupClick before the success tip is shown.
            if (_popWindow != null)
            {
                transform.GetComponentInParent<LauncherApp>().ClosePopup(_popWindow);
                _popWindow = null;
            }

            Tips(TipsForm.UNINSTALL_APP_SUCCESS);
            myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.NORMAL);
        }
        else
        {
            Tips(TipsForm.UNINSTALL_APP_FAILED, msg.returnCode);
        }
    }

    /// <summary>
    /// The page-turn control passes 1 for forward and -1 for back, and each direction gets its own
    /// snap offsets. Any other value keeps the previous offsets and snaps again.
    /// </summary>
    protected void OnChangePage(int index)
    {
        if (index == 1)
        {
            myScroller.snapWatchOffset = 1;
            myScroller.snapCellCenterOffset = 0;
        }
        else if (index == -1)
        {
            myScroller.snapWatchOffset = -1;
            myScroller.snapCellCenterOffset = -1;
        }

        myScroller.snapUseCellSpacing = true;
        myScroller.Snap();
        // Snapping moves to another set of rows, so the visible cells are refreshed afterwards.
        myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.ENABLE);
    }

    private void OnDeleteClick()
    {
        // Active cells are told to show delete mode; cells created later read _delete through
        // GetCellView.
        myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.DELETE);
        _delete = true;
        ShowDeleteIcon(false);
    }

    private void OnFinishClick()
    {
        myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.FINISH);
        _delete = false;
        ShowDeleteIcon(true);
    }

    private void ShowDeleteIcon(bool show)
    {
        if (show == true)
        {
            _button[0].enabled = true;
            _button[2].enabled = false;
        }
        else
        {
            _button[0].enabled = false;
            _button[2].enabled = true;
        }
    }

    private void OnLocalAppClick()
    {
        LocalWindowManager.ActiveWindow(ManagerType.WINDOW_APP);
    }

    protected virtual void Update()
    {
        // Closes any popup left open, then queries the list once.
        if (_update)
        {
            if (_popWindow != null)
            {
                transform.GetComponentInParent<LauncherApp>().ClosePopup(_popWindow);
                _popWindow = null;
            }

            QueryApplist();
            _update = false;
        }
    }

    private void QueryApplist()
    {
        // A session id and a user id are both required. A logged-in user without them gets a
        // session refresh that calls this method again. A logged-out user sees the no-data state.
        if (!String.IsNullOrEmpty(AccountManager.Instance._sessionid) && !String.IsNullOrEmpty(AccountManager.Instance._id))
        {
            _url = "https://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.launcher.example/datasharing/getDatasharing?";
            _url += "sessid=";
            _url += AccountManager.Instance._sessionid;
            _url += "&userid=";
            _url += AccountManager.Instance._id;
            _url += "&datatype=";
            _url += "1";

            SendHttpRequest(_url);
        }
        else
        {
            if (AccountManager.Instance._islogin)
            {
                AccountManager.Instance.RereshSessionId(QueryApplist);
            }
            else
            {
                ProcessNoData();
            }
        }
    }

    /// <summary>
    /// Shows the empty-list image and hides the Delete button and the page-turn control.
    /// </summary>
    private void ProcessNoData()
    {
        _nodate.enabled = true;
        _button[0].enabled = false;
        _pageturn.OnVisible(false);
    }

    /// <summary>
    /// Ceiling division: 7 items in rows of 3 gives 3 rows.
    /// </summary>
    private int CalcPageCount(int itemCount, int pageSize)
    {
        int result = itemCount / pageSize;
        return itemCount % pageSize == 0 ? result : result + 1;
    }

    private void DownloadCallback(AppFileInfo info, AppDownloadAction state)
    {
        // Only a finished download changes anything. The package is then added to _pkglist so the
        // later install message is accepted.
        if (state == AppDownloadAction.DOWNLOAD_ALL_FINISHED)
        {
            _pkglist.Add(info.apkName);
            Tips(TipsForm.DOWNLOAD_APP);

            // The download id comes from the server's appid; int.Parse throws on a non-numeric id.
            int index = int.Parse(info.id);
            myScroller.RefreshActiveCellViews(index);
        }
    }

    protected void OnAppClick(CloudAppIconData data)
    {
        Debug.Log("OnAppClick: " + data.appdata.packageName);

        if (_delete)
        {
            // In delete mode an installed app opens the uninstall confirmation; an app that is not
            // installed is downloaded, the same as in normal mode.
            if (SolvodexJNI.IsAppExist(data.appdata.packageName))
            {
                _curpackage = data.appdata.packageName;
                YesOrNo(data.iconurl);
            }
            else
            {
                if (_pkglist.Exists(key => key == data.appdata.packageName))
                {
                    Tips(TipsForm.DOWNLOAD_APP);
                    return;
                }

                DoDownload(data);
            }
        }
        else
        {
            if (SolvodexJNI.IsAppExist(data.appdata.packageName))
            {
                SolvodexJNI.LaunchApp(data.appdata.packageName, data.appdata.appName);
            }
            else
            {
                if (_pkglist.Exists(key => key == data.appdata.packageName))
                {
                    Tips(TipsForm.DOWNLOAD_APP);
                    return;
                }

                DoDownload(data);
            }
        }
    }

    private void DoDownload(CloudAppIconData item)
    {
        // The equality check accepts a new download only while the active count is below the
        // manager's maximum.
        if (AppDownloadManager.Instance().GetDownloadingItemCount() == AppDownloadManager.Instance().GetMaxDownloadNum())
        {
            Tips(TipsForm.DOWNLOADLIST_FULL);
            return;
        }

        AppFileInfo info = new AppFileInfo();
        info.id = item.id;
        info.name = item.appdata.appName;
        // Progress counters start at zero for a new entry.
        info.totalnum = info.downloadnum = 0;
        info.image = string.Empty;
        info.apkName = item.appdata.packageName;

        AppDownloadManager.Instance().AddDownLoadList(info);
        SolvodexJNI.OnEvent("app_dl", item.appdata.appName);
    }

    private void SendHttpRequest(string url)
    {
        if (_itemListReq != null)
        {
            _itemListReq.Cancel();
        }

        // Only the response text is used; the response code is ignored, and an empty body is
        // handled in ParseItemList.
        _itemListReq = ResourceManager.Instance.LoadString( url, delegate(string str, ResourceManager.HttpResponseCode ret)
        {
            ParseItemList(str);
        } );
    }

    /// <summary>
    /// Sets or replaces the pageindex parameter in _url, then sends the request. The literal 10 is
    /// the length of "pageindex=". Example: "...&amp;pageindex=2&amp;x=y" for page 3 removes the
    /// "2" before the next '&amp;' and inserts "3". The first call appends "&amp;pageindex=N"
    /// because the query URL already has a '?'.
    /// </summary>
    private void BrowseNextPage(int pageIndex)
    {
        string num = pageIndex.ToString();
        int urlindex = _url.IndexOf("pageindex=");
        if (urlindex != -1)
        {
            int len = 0;
            int last = _url.IndexOf('&', urlindex);
            if (last != -1)
            {
                len = last - (urlindex + 10);
            }
            else
            {
                len = _url.Length - (urlindex + 10);
            }
            _url = _url.Remove(urlindex + 10, len);
            _url = _url.Insert(urlindex + 10, num);
        }
        else
        {
            string Connector = _url.IndexOf('?') == -1 ? "?" : "&";
            _url = _url + Connector + "pageindex=" + num;
        }
        Debug.Log(" current videoUrl: " + _url);
        SendHttpRequest(_url);
    }

    private void ParseItemList(String jsonData)
    {
        // An empty reply still unpauses the scroller so a later row can request the page again.
        if (string.IsNullOrEmpty(jsonData))
        {
            Debug.Log("json data is null");
            myScroller.ScrollPause = false;
            return;
        }

        Dictionary<string, object> dataItem = Json.Deserialize(jsonData) as Dictionary<string, object>;
        if (dataItem.ContainsKey("header"))
        {
            Dictionary<string, object> maincontet = dataItem["header"] as Dictionary<string, object>;
            if (maincontet.ContainsKey("retStatus"))
            {
                // Status "202" requests a new session and a new query, yet parsing goes on. Any
                // other status except "200" stops here.
                if (maincontet["retStatus"].ToString() == "202")
                {
                    AccountManager.Instance.RereshSessionId(QueryApplist);
                }
                else if (maincontet["retStatus"].ToString() != "200")
                {
                    myScroller.ScrollPause = false;
                    return;
                }
            }
        }

        if (dataItem.ContainsKey("page"))
        {
            Dictionary<string, object> pagecontet = dataItem["page"] as Dictionary<string, object>;
            _svrpagecount = int.Parse(pagecontet["pagecount"].ToString());
            _svrcurpage = int.Parse(pagecontet["pageindex"].ToString());
            _appnum = int.Parse(pagecontet["count"].ToString());
            // Page 1 allocates the full array, so parsing page 1 again drops all items loaded
            // before.
            if (_svrcurpage == 1)
            {
                _appdata = new CloudAppIconData[_appnum];
            }
        }

        if (dataItem.ContainsKey("body"))
        {
            Dictionary<string, object> maincontet = dataItem["body"] as Dictionary<string, object>;
            if (maincontet.ContainsKey("list"))
            {
                List<object> applist = maincontet["list"] as List<object>;
                if (_svrcurpage == 1)
                {
                    // The size of page 1 becomes the page size used for every later page's offset.
                    _cacheSize = applist.Count;
                }
                for (int i = 0; i < applist.Count; i++)
                {
                    CloudAppIconData data = new CloudAppIconData();;
                    AndroidPackage app;
                    app = new AndroidPackage();
                    Dictionary<string, object> appitem = applist[i] as Dictionary<string, object>;
                    if (appitem.ContainsKey("appid"))
                    {
                        data.id = appitem["appid"].ToString();
                    }
                    if (appitem.ContainsKey("packagename"))
                    {
                        app.packageName = appitem["packagename"].ToString();
                    }
                    if (appitem.ContainsKey("title"))
                    {
                        app.appName = appitem["title"].ToString();
                    }
                    if (appitem.ContainsKey("images"))
                    {
                        data.iconurl = appitem["images"].ToString();
                    }

                    data.appdata = app;
                    // Puts each item at its global position. Example: page 3 with a page size of
                    // 20 puts item 5 at 2 * 20 + 5 = 45.
                    int index = (_svrcurpage - 1) * _cacheSize + i;
                    _appdata [index] = data;
                }
            }
        }
        
        myScroller.ScrollPause = false;
        // Page 1 sets the row count and reloads from the top; later pages only refresh the rows
        // already on screen, and those rows pick up the new slots.
        if (_svrcurpage == 1)
        {
            if (_appnum != 0)
            {
                _pagecount = CalcPageCount(_appnum, 3);
                myScroller.ReloadData(0);
                // The page-turn control is shown only when the rows don't fit on one page.
                if (myScroller.IsSingelPage())
                {
                    _pageturn.OnVisible(false);
                }
                else
                {
                    _pageturn.OnVisible(true);
                }

            }
            else
            {
                ProcessNoData();
            }
        }
        else
        {
            myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.NORMAL);
        }
    }
    
    /// <summary>
    /// Only "yes" acts. A system app gets a tip; any other app gets the waiting popup, and the
    /// uninstall result arrives later through OnAndroidActionUnInstall.
    /// </summary>
    protected void OnPopupClick(bool yesno)
    {
        if (yesno)
        {
            Debug.Log("OnPopupClick " + yesno + "_curpackage: " + _curpackage);

           if (SolvodexJNI.IsSystemApp(_curpackage))
           {
               Tips(TipsForm.SYSTEM_APP);
           }
            else
           {
               Waiting();
			   SolvodexJNI.DeleteAndroidApp(_curpackage);
            }
		}
    }

    /// <summary>
    /// Opens the confirmation popup for _curpackage, showing the app's icon URL, and stores the
    /// popup in _popWindow so later tips or results can close it.
    /// </summary>
    private void YesOrNo(string imgurl)
    {
        YesNoData data = new YesNoData();
        data.yes = LocalStrings.Instance().Get(24037);
        data.no = LocalStrings.Instance().Get(42001);
        data.title = LocalStrings.Instance().Get(51410);
        data.image = imgurl;
        data.showtime = 30000;
        data.icontype = Icon_Type.Url_Icon;
        data.onclick = OnPopupClick;
        Vector3 pos = new Vector3(1760f, 30f, 0);
        Quaternion qut = new Quaternion();
        qut = Quaternion.Euler(0, 45, 0);
        _popWindow = transform.GetComponentInParent<LauncherApp>().OpenPopupYesNo(_yesnoPopup, pos, qut, data, 
                                                     false, () => { _popWindow = null; });
    }

    /// <summary>
    /// Timeout handler for the waiting popup; closes it if it is still open.
    /// </summary>
    protected void OnTipsCallback()
    {
        if (_popWindow != null)
        {
            transform.GetComponentInParent<LauncherApp>().ClosePopup(_popWindow);
            _popWindow = null;
        }
    }

    /// <summary>
    /// Replaces _popWindow with the waiting popup; the uninstall message handler or the timeout
    /// closes it.
    /// </summary>
    private void Waiting()
    {
        WaitingData data = new WaitingData();
        data.title = LocalStrings.Instance().Get(51411);
        data.showtime = 60000;
        data.timeoutCallback = OnTipsCallback;
        Vector3 pos = new Vector3(1760f, 30, 0);
        Quaternion qut = new Quaternion();
        qut = Quaternion.Euler(0, 45, 0);
        _popWindow = transform.GetComponentInParent<LauncherApp>().OpenPopupWaiting(_waitingPopup, pos, qut, data,
                                                                                    () => { _popWindow = null; });

    }

    /// <summary>
    /// Closes any open popup first, then posts the notification. Failure forms append the return
    /// code after ": ". An unmatched form posts an empty string.
    /// </summary>
    private void Tips(TipsForm form, int retCode = 0)
    {
        if (_popWindow != null)
        {
            transform.GetComponentInParent<LauncherApp>().ClosePopup(_popWindow);
            _popWindow = null;
        }

        string value = string.Empty;
        switch (form)
        {
            case TipsForm.SYSTEM_APP:
                value = LocalStrings.Instance().Get(51374);
                break;
            case TipsForm.DOWNLOAD_APP:
                value = LocalStrings.Instance().Get(51422);
                break;
            case TipsForm.INSTALL_APP_SUCCESS:
                value = LocalStrings.Instance().Get(51412);
                break;
            case TipsForm.DOWNLOADLIST_FULL:
                value = LocalStrings.Instance().Get(51366);
                break;
            case TipsForm.UNINSTALL_APP_SUCCESS:
                value = LocalStrings.Instance().Get(51423);
                break;
            case TipsForm.INSTALL_APP_FAILED:
                value = LocalStrings.Instance().Get(24112) + LocalStrings.Instance().Get(37042) + ": " + retCode.ToString();
                break;
            case TipsForm.UNINSTALL_APP_FAILED:
                value = LocalStrings.Instance().Get(37041) + LocalStrings.Instance().Get(37042) + ": " + retCode.ToString();
                break;
            default:
                break;
        }
        GUIMessageCenter.GetInstance().PostGUIMessage(new MessagePopNotification(MessageType.POP_NOTIFICATION_TIPS, value, 2));
        
    }
}
