/*
 * Shows the downloaded and downloading M3U8 videos as a paged EnhancedScroller, where each cell is
 * one row of three items. Start reads the file list from M3U8DownloadManager, counts the rows and
 * sets itself as the scroller's delegate. The first Update then loads the data. GetCellView asks
 * GetItemsData for each row's items and their download state. OnClick either plays a finished
 * video or, in edit mode, opens a delete confirmation whose answer comes back through OnPopClick.
 * After a deletion, _videonum and _pagecount are recomputed so the row count stays in step with
 * the list.
 */
using solvodex;
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class DownloadScrollControl : PosterWindow, IEnhancedScrollerDelegate
{
    public GameObject delConfirmDlg;

    //for EnhancedScroll
    private List<M3U8FileInfo> _itemDownloadArr;
    private PageTurn _pageturn;
    /// <summary>
    /// Despite the name, this is the number of scroller cells, each one row of ITEMS_PER_ROW
    /// videos, and it is what GetNumberOfCells returns.
    /// </summary>
    private int _pagecount;        //total pages
    /// <summary>
    /// Cached count of _itemDownloadArr, and the upper bound GetItemsData checks against, so it
    /// must be re-read whenever the list changes.
    /// </summary>
    private int _videonum;
    private bool m_bEditMode;
    private SolvodexUISimpleButton _highlightDelButton;
    private SolvodexUISimpleButton _normalDelButton;
    private SolvodexUIRawImage _nodata;
    private const int ITEMS_PER_ROW = 3;
    private bool m_bFirstRun = true;

    /// <summary>
    /// Id of the item whose delete confirmation is open, kept from OnClick until OnPopClick answers
    /// and then reset to empty.
    /// </summary>
    private string _deletedItemId = string.Empty;

    /// <summary>
    /// Set just before a video is launched so that the following Close keeps the scroller's cells,
    /// and cleared again by that Close.
    /// </summary>
    private bool m_bDontClearCache = false;
    private ComRef<LauncherApp> _LauncherApp;

    //生成的item，在Unity编辑器中已经将其本身设为了prefab
    public EnhancedScroller myScroller;
    public DownloadItemsX3 cellviewPrefab;
    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        _LauncherApp = new ComRef<LauncherApp>(() => this.transform.GetComponentInParent<LauncherApp>());
        m_bEditMode = false;
        _itemDownloadArr = M3U8DownloadManager.Instance().GetFileList();
        _videonum = _itemDownloadArr.Count;
        _pagecount = CalcPageCount(_videonum, ITEMS_PER_ROW); //calculate page count
        myScroller.Delegate = this;
        myScroller.ClearAll();
        // The static instance points at the most recently started window.
        instance = this;
        InitComponents();
    }

    private void InitComponents()
    {
        _highlightDelButton = this.transform.Find("EditButton").GetComponent<SolvodexUISimpleButton>();
        _highlightDelButton.OnClick = OnClickEditMode;
        _normalDelButton = this.transform.Find("NoEditButton").GetComponent<SolvodexUISimpleButton>();
        _normalDelButton.OnClick = OnClickEditMode;
        _highlightDelButton.gameObject.SetActive(false);
        _normalDelButton.gameObject.SetActive(true);
        _pageturn = GetComponentInChildren<PageTurn>();
        _pageturn.OnPage = OnChangePage;
        // The page-turn control stays hidden until Update knows whether the rows fit on a single
        // page.
        _pageturn.OnVisible(false);
        //nodata
        _nodata = this.transform.Find("nodata").GetComponent<SolvodexUIRawImage>();
        _nodata.enabled = false;
    }

    public override void Close(OnClosedDelegate onClosed)
    {
        base.Close(onClosed);
        // The download-state handler is detached on every close, even when the cached cells are
        // kept.
        M3U8DownloadManager.Instance().OnDownloadStateChanged = null;
        if (m_bDontClearCache)
        {
            m_bDontClearCache = false;
            return;
        }
        myScroller.ClearAll();
    }

    protected override void Update()
    {
        base.Update();
        if (m_bFirstRun)
        {
            myScroller.ReloadData();
            if (myScroller.IsSingelPage())
            {
                _pageturn.OnVisible(false);
            }
            else
            {
                _pageturn.OnVisible(true);
            }
            OnNodata();
            m_bFirstRun = false;
        }
    }

    #region IEnhancedScrollerDelegate
    // 1
    // This function just needs to return the number of cell views that are in the scroll rect.
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return _pagecount;
    }

    // 2
    // This function should return the size of the cell view for the data at the indicated index.
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 223f;
    }

    // 3
    // This function retrieves the cell for the iecell index in the scroller.  Each
    // cell needs to be unique.  The dataIndex is passed to easily identify the
    // data that is necessary for the cell.
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // Cells are taken from the scroller's pool, and a coroutine on this window fills in their
        // content.
        DownloadItemsX3 cellView = scroller.GetCellView(cellviewPrefab) as DownloadItemsX3;
        var data = GetItemsData(dataIndex);
        StartCoroutine(cellView.SetSourceData(data, dataIndex, m_bEditMode));
        return cellView;
    }
    #endregion

    public SmallList<DownloadItemLayoutInfo> GetItemsData(int dataIndex)
    {
        SmallList<DownloadItemLayoutInfo> data = new SmallList<DownloadItemLayoutInfo>();

        for (int i = 0; i < ITEMS_PER_ROW; i++)
        {
            int ind = i + dataIndex * ITEMS_PER_ROW;
            if (ind < _videonum)
            {
                DownloadItemLayoutInfo info = new DownloadItemLayoutInfo(_itemDownloadArr[ind]);
                // Image paths under /storage/emulated/0 are rewritten to start with /sdcard.
                info.image = info.image.Replace("/storage/emulated/0", "/sdcard");
                info.onclick = OnClick;
                // download complete
                if (info.downloadnum >= info.totalnum && info.totalnum != 0)
                {
                    info.dlstate = DownloadItemLayoutInfo.DL_STATE.DL_Ed;
                }
                else // downloading || wait
                {
                    // is downloading
                    if (IsDownloading(info.id, ref info.downloadPercent, ref info.speed))
                    {
                        info.dlstate = DownloadItemLayoutInfo.DL_STATE.DL_Ing;
                    }
                    else // wait
                    {
                        info.dlstate = DownloadItemLayoutInfo.DL_STATE.DL_Wait;
                    }
                }
                data.Add(info);
            }
            else
            {
                break;
            }
        }

        return data;
    }

    //是否显示“没有缓存视频”的图片
    void OnNodata(bool reload = false)
    {
        if (_videonum == 0)
        {
            myScroller.ClearAll();
            _nodata.enabled = true;
            _normalDelButton.gameObject.SetActive(false);
            _highlightDelButton.gameObject.SetActive(false);
        }
        else
        {
            if (!reload)
            {
                _normalDelButton.gameObject.SetActive(true);
            }
            _nodata.enabled = false;
        }
    }

    void OnClickEditMode()
    {
        m_bEditMode = !m_bEditMode;
        if (m_bEditMode)
        {
            _highlightDelButton.gameObject.SetActive(true);
            _normalDelButton.gameObject.SetActive(false);
            myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.DELETE);
        }
        else
        {
            _highlightDelButton.gameObject.SetActive(false);
            _normalDelButton.gameObject.SetActive(true);
            myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.FINISH);
        }
    }

    void OnClick(DownloadItemLayoutInfo data)
    {
        if (!m_bEditMode)
        {
            if (data.dlstate == DownloadItemLayoutInfo.DL_STATE.DL_Ed)
            {
                for (int i = 0; i < _itemDownloadArr.Count; i++)
                {
                    M3U8FileInfo info = _itemDownloadArr[i];
                    if (data.id == info.id)
                    {
                        string name = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, "media/" + info.name + ".mp4");
                        bool oldVersion1Flag = false;
                        // When the file is missing under USER_DATA_FOLD, the path from
                        // FileUtils.GetOldVer1Path is tried next; if that is missing too, a
                        // localized tip is shown for 2 seconds and nothing is played.
                        if (!File.Exists(name))
                        {
                            name = FileUtils.GetOldVer1Path() + "media/" + info.name + ".mp4";
                            if (!File.Exists(name))
                            {
                                Debug.Log("can't load file + " + name);
                                GUIMessageCenter.GetInstance().PostGUIMessage(new MessagePopNotification(MessageType.POP_NOTIFICATION_TIPS, LocalStrings.Instance().Get(51435), 2f));
                                break;
                            }
                            oldVersion1Flag = true;
                        }

                        // Opening the cinema closes this window, and this flag keeps that Close
                        // from clearing the scroller.
                        m_bDontClearCache = true;
                        // Files found under the old path are opened without passing info.mode.
                        if (oldVersion1Flag)
                        {
                            SceneLoader.Instance.LoadMovieCinema("file://" + name, string.Empty, info.name, gameObject);
                        }
                        else
                        {

                            SceneLoader.Instance.LoadMovieCinema("file://" + name, string.Empty, info.name, gameObject, info.mode);
                        }
                        break;
                    }
                }
            }
        }
        else
        {
            _deletedItemId = data.id;
            YesNoData yndata = new YesNoData();
            yndata.yes = LocalStrings.Instance().Get(51358);
            yndata.no = LocalStrings.Instance().Get(42001);
            yndata.title = LocalStrings.Instance().Get(125);
            yndata.showtime = 30000000;
            yndata.icontype = Icon_Type.No_Icon;
            yndata.onclick = OnPopClick;

            Vector3 pos = new Vector3(0, 0, 0);
            Quaternion rot = new Quaternion();
            rot = Quaternion.Euler(0, 0, 0);
            _LauncherApp.Ref.OpenPopupYesNo(delConfirmDlg, pos, rot, yndata, false);
        }
    }

    protected void OnPopClick(bool yesno)
    {
        if (yesno)
        {
            for (int i = 0; i < _itemDownloadArr.Count; i++)
            {
                M3U8FileInfo info = _itemDownloadArr[i];
                if (_deletedItemId == info.id)
                {
                    M3U8DownloadManager.Instance().NotifyDeleteItem(_deletedItemId);
                    _videonum = _itemDownloadArr.Count;
                    int pages = CalcPageCount(_videonum, ITEMS_PER_ROW);
                    if (pages != _pagecount)
                    {
                        _pagecount = pages;
                        myScroller.ReloadData();
                        _pageturn.OnVisible(!myScroller.IsSingelPage());
                    }
                    Debug.Log(" click OnPopClick " + info.id + " name: " + info.name);
                    break;
                }
            }
            // Visible cells are refreshed whether or not a reload happened, so a row that merely
            // lost one item is redrawn.
            myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.DELETE);
            OnNodata(true);
        }
        _deletedItemId = string.Empty;
    }

    private void OnChangePage(int index)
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
        myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.ENABLE);
    }

    private int CalcPageCount(int itemCount, int pageSize)
    {
        int ret = itemCount / pageSize;
        return itemCount % pageSize == 0 ? ret : ret + 1;
    }

    private bool IsDownloading(string id, ref string percent, ref string speed)
    {
        bool ret = false;
        M3U8Downloader downloader = M3U8DownloadManager.Instance().GetDownloadingItem(id);
        if (downloader != null)
        {
            ret = true;
            percent = downloader.GetDownloadPercent().ToString();
            speed = downloader.GetSpeed();
        }
        return ret;
    }

    public static DownloadScrollControl instance;
}
