/*
 * Shows the saved favorites or the recently watched list as a paged grid in an EnhancedScroller,
 * with three items per row. Loading is done in Update, on the first frame after each enable: the
 * window type picks the XML file, the list of SourceItem is read from it, and the row count is
 * derived from it before the scroller reloads. The scroller then pulls row counts and row cells
 * through the delegate methods, and each row fetches its three items from GetItemsData. A click on
 * an item either opens a video-info popup or, in edit mode, removes the item and writes the file
 * back. OnDisable resets everything so the next enable reloads from disk, unless DontClearCache
 * was called just before.
 */
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
public class FHScrollControl : PosterWindow, IEnhancedScrollerDelegate
{
    public GameObject objVideoInfo;
    /// <summary>
    /// Handle returned by OpenPopupVideoInfo. OnDisable keeps it so it can close the popup that is
    /// still open.
    /// </summary>
    private GameObject popupHandle;
    public enum EN_FHWindowType
    {
        EN_FAVORITE,
        EN_HISTORY,
    }

    #region View related fields
    /// <summary>
    /// Must be set before the first Update after enable. It picks both the XML file and the
    /// empty-state icon, and a later change has no effect until m_bFirstRun is true again.
    /// </summary>
    public FHScrollControl.EN_FHWindowType FHWindowType
    {
        set { _FHWinType = value; }
        get { return _FHWinType; }
    }
    // number of cells per row
    private const int ITEMS_PER_ROW = 3;
    /// <summary>
    /// Set in Update. SaveData writes to this same path, so deletions go back into the file the
    /// list came from.
    /// </summary>
    private string _filePathFavo = string.Empty;
    /// <summary>
    /// Null until the first Update. After loading it is never null, because a missing or unreadable
    /// file is replaced by an empty list.
    /// </summary>
    private List<SourceItem> _itemFavoArr = null;
    private PageTurn _pageturn;
    private solvodex.SolvodexUIRawImage _nodata;

    public EnhancedScroller myScroller;
    public FavoriteHistorysX3 cellviewPrefab;

    // 总页数
    private int _pagecount;
    /// <summary>
    /// Cached item count that GetItemsData uses as its bound. It has to be updated whenever
    /// _itemFavoArr changes.
    /// </summary>
    private int _videonum;
    private bool m_bEditMode;          //判断是否处于编辑模式

	/// <summary>
	/// Gates the one-time load in Update. OnDisable sets it back to true so that each enable
	/// reloads the file.
	/// </summary>
	private bool m_bFirstRun = true;

    /// <summary>
    /// One-shot flag. The next OnDisable consumes it and skips clearing the scroller and closing
    /// the popup.
    /// </summary>
    private bool m_bDontClear;

    private Texture2D[] _nodataIcons;
    solvodex.SolvodexUISimpleButton _delButton;
    solvodex.SolvodexUISimpleButton _normalButton;

    /// <summary>
    /// Static reference set in Start. FavoriteHistorysX3 calls GetItemsData through it when active
    /// cells are refreshed.
    /// </summary>
    public static FHScrollControl instance = null;

    FHScrollControl.EN_FHWindowType _FHWinType;
    #endregion
    #region Interface Members
    /// <summary>
    /// The delegate is assigned before ClearAll, and InitComponents runs before the first Update,
    /// which uses _pageturn, the buttons and _nodata.
    /// </summary>
    protected override void Start()
	{
        base.Start();
        m_bEditMode = false;
        myScroller.Delegate = this;
        myScroller.ClearAll();
        instance = this;
        LoadLocalIcon();
	    InitComponents();
	}

    /// <summary>
    /// Each enable starts out of edit mode.
    /// </summary>
    private void OnEnable()
    {
        m_bEditMode = false;
    }

    // 初始化组件
    private void InitComponents()
    {
        // The children are found by the names "EditButton", "NoEditButton" and "nodata", so
        // renaming them in the hierarchy breaks this lookup. Both buttons call the same toggle,
        // and only one of them is visible at a time.
        _pageturn = GetComponentInChildren<PageTurn>();
        _pageturn.OnPage = OnChangePage;
        _pageturn.OnVisible(false);

        _delButton = transform.Find("EditButton").GetComponent<solvodex.SolvodexUISimpleButton>();
        _delButton.OnClick = OnClickEditMode;

        _normalButton = transform.Find("NoEditButton").GetComponent<solvodex.SolvodexUISimpleButton>();
        _normalButton.OnClick = OnClickEditMode;

        _delButton.gameObject.SetActive(false);
        _normalButton.gameObject.SetActive(true);
        _nodata = transform.Find("nodata").GetComponent<solvodex.SolvodexUIRawImage>();
        _nodata.enabled = false;
    }
        
    protected override void Update()
    {
        base.Update();

		if (m_bFirstRun)
		{
		    if (_FHWinType == FHScrollControl.EN_FHWindowType.EN_HISTORY)
		    {
		        _filePathFavo = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, "MyRecentFile.xml");
		    }
		    else
		    {
		        _filePathFavo = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, "MyFavoriteFile.xml");
		    }
            _itemFavoArr = null;
            // If the file is missing, or the deserializer returns null, the next check falls back
            // to an empty list.
            if (File.Exists(_filePathFavo))
            {
                _itemFavoArr = XmlSerializer.LoadFromXml(_filePathFavo, typeof(List<SourceItem>)) as List<SourceItem>;
            }
		    if (_itemFavoArr == null)
            {
                _itemFavoArr = new List<SourceItem>();
            }
			_videonum = _itemFavoArr.Count;
			// Example: 7 items give 7/3 = 2 with remainder 1, so 3 rows.
			_pagecount = CalcPageCount(_videonum, ITEMS_PER_ROW);
			myScroller.ReloadData();
			// The page control is hidden when every row fits in the viewport.
			if (myScroller.IsSingelPage())
			{
				_pageturn.OnVisible(false);
			}
			else
			{
				_pageturn.OnVisible(true);
			}
            m_bFirstRun = false;
            // Called after the counts are set, because it decides the empty state from _videonum.
            OnNodata();
		}
	}

    /// <summary>
    /// Without DontClearCache, this resets the load flag and empties the scroller, so stale rows
    /// are not shown on the next enable.
    /// </summary>
    protected virtual void OnDisable()
    {
        if(m_bDontClear)
        {
            m_bDontClear = false;
            return;
        }
        m_bFirstRun = true;
        myScroller.ClearAll();

        if (popupHandle != null)
        {
            UnityEngine.Debug.Log("FHScrollControl ClosePopup");
            transform.GetComponentInParent<LauncherApp>().ClosePopup(popupHandle);
            popupHandle = null;
        }
    }

    public void DontClearCache()
    {
        m_bDontClear = true;
    }
    /// <summary>
    /// Flips edit mode and swaps the two buttons. The DELETE or FINISH tag makes every active row
    /// re-fetch its items and compose them in edit or normal style.
    /// </summary>
    private void OnClickEditMode()
    {
        m_bEditMode = !m_bEditMode;
        if (m_bEditMode)
        {
            _delButton.gameObject.SetActive(true);
            _normalButton.gameObject.SetActive(false);
            myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.DELETE);
        }
        else
        {
            _delButton.gameObject.SetActive(false);
            _normalButton.gameObject.SetActive(true);
            myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.FINISH);
        }
    }

    /// <summary>
    /// Null data, such as a click on an empty slot, is ignored. In normal mode the item Id is
    /// appended to a request URL built from the configured prefix, and a popup is opened with it.
    /// In edit mode the item is removed and saved, and the visible rows are recomposed so the items
    /// after it shift into the freed slots.
    /// </summary>
    private void OnClick(SourceItem data)
    {
        if (data == null)
        {
            return;
        }
        if (!m_bEditMode)
        {
            string url = "http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.moviecatalog.example/rom/getMovieInfo?id=" + data.Id;
            popupHandle = transform.GetComponentInParent<LauncherApp>().OpenPopupVideoInfo(objVideoInfo, url);
        }
        else
        {
            SaveData(data.Id);
            myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.DELETE);
            if (myScroller.IsSingelPage())
				_pageturn.OnVisible(false);
			else
				_pageturn.OnVisible(true);
            // Passing true keeps the normal button hidden while edit mode shows the edit button.
            // If the last item is gone, both buttons are hidden.
            OnNodata(true);
        }
    }

    /// <summary>
    /// Removes only the first item whose Id matches and recomputes the counts. The file is
    /// rewritten even when no Id matched.
    /// </summary>
    private void SaveData(string Id)
    {
        for (int i = 0; i < _itemFavoArr.Count; i++)
        {
            SourceItem it = _itemFavoArr[i];
            if (Id == it.Id)
            {
                _itemFavoArr.RemoveAt(i);
                _videonum = _itemFavoArr.Count;
                _pagecount = CalcPageCount(_videonum, ITEMS_PER_ROW);
                break;
            }
        }
        XmlSerializer.SaveToXml(_filePathFavo, _itemFavoArr, typeof(List<SourceItem>));
    }
    #endregion
    #region EnhancedScroller Handlers
    /// <summary>
    /// This tells the scroller the number of cells that should have room allocated. This is the number of rows.
    /// </summary>
    /// <param name="scroller">The scroller that is requesting the data size</param>
    /// <returns>The number of cells</returns>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // One scroller cell per row of ITEMS_PER_ROW items.
        return _pagecount;
    }

    /// <summary>
    /// This tells the scroller what the size of a given cell will be.
    /// </summary>
    /// <param name="scroller">The scroller requesting the cell size</param>
    /// <param name="dataIndex">The index of the data that the scroller is requesting</param>
    /// <returns>The size of the cell</returns>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every row has the same fixed size.
        return 223;
    }

    /// <summary>
    /// Gets the cell to be displayed.
    /// </summary>
    /// <param name="scroller">The scroller requesting the cell</param>
    /// <param name="dataIndex">The index of the data that the scroller is requesting</param>
    /// <param name="cellIndex">The index of the list. This will likely be different from the dataIndex if the scroller is looping</param>
    /// <returns>The cell for the scroller to use</returns>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // retrieve a cell
        FavoriteHistorysX3 cellView = scroller.GetCellView(cellviewPrefab) as FavoriteHistorysX3;

        // initialize the cell's data
        SmallList<SourceItem> itemdata = GetItemsData(dataIndex);
		// SetSourceData is a coroutine run on this component. It receives the current edit mode
		// and OnClick, so a recycled cell picks up both.
		StartCoroutine(cellView.SetSourceData(itemdata, dataIndex, m_bEditMode, OnClick));
        // return the cell to the scroller
        return cellView;
    }

    /// <summary>
    /// Row dataIndex covers items dataIndex*3 to dataIndex*3+2, and the list stops at _videonum.
    /// Example: with 7 items, row 2 gets only index 6. The thumbnail prefix "/storage/emulated/0"
    /// is replaced by "/sdcard" on the list's own item object, so a later SaveData writes the
    /// rewritten path.
    /// </summary>
    public SmallList<SourceItem> GetItemsData(int dataIndex)
    {
        SmallList<SourceItem> itemdata = new SmallList<SourceItem>();
        for (int i = 0; i < ITEMS_PER_ROW; i++)
        {
			int idx = i + dataIndex * ITEMS_PER_ROW;
            if (idx < _videonum)
            {
                SourceItem itemd = _itemFavoArr[idx];
                itemd.thumbnail = itemd.thumbnail.Replace("/storage/emulated/0", "/sdcard");
                itemdata.Add(itemd);
            }
            else
            {
                break;
            }
        }
        return itemdata;
    }
    #endregion
    // 无数据时显示
    private void OnNodata(bool reload = false)
    {
        // Icon slot 0 is used for favorites and slot 1 for history, matching the order in
        // LoadLocalIcon.
        if (FHWindowType == FHScrollControl.EN_FHWindowType.EN_FAVORITE)
            _nodata.RawImage = _nodataIcons[0];
        else
            _nodata.RawImage = _nodataIcons[1];

        if (_videonum == 0)
        {
            _nodata.enabled = true;
            _normalButton.gameObject.SetActive(false);
            _delButton.gameObject.SetActive(false);
        }
        else
        {
            // With reload true, as after a deletion in edit mode, the normal button is left as it
            // is.
            if (!reload)
                _normalButton.gameObject.SetActive(true);
            _nodata.enabled = false;

        }
    }

    /// <summary>
    /// 翻页处理
    /// </summary>
    private void OnChangePage(int index)
    {
        // An index of 1 snaps forward and -1 snaps backward. Any other value keeps the previous
        // offsets and still snaps. The ENABLE refresh then makes filled slots clickable again.
        switch (index)
        {
            case 1:
                myScroller.snapWatchOffset = 1;
                myScroller.snapCellCenterOffset = 0f;
                break;
            case -1:
                myScroller.snapWatchOffset = -1;
                myScroller.snapCellCenterOffset = -1;
                break;
        }

        myScroller.snapUseCellSpacing = true;
        myScroller.Snap();
        myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.ENABLE);
    }

    /// <summary>
    /// 根据条目数计算页数
    /// </summary>
    private int CalcPageCount(int itemCount, int pageSize)
    {
        // Ceiling division. For example, 0 gives 0, 6 gives 2 and 7 gives 3. pageSize must not be
        // zero.
        int rt = itemCount / pageSize;
        return (itemCount % pageSize == 0) ? rt : rt + 1;
    }

    private void LoadLocalIcon()
    {
        // The order here must match the indices that OnNodata reads.
        _nodataIcons = new Texture2D[2];
        _nodataIcons[0] = (Texture2D)Resources.Load("settingsbar/pic_2collection");
        _nodataIcons[1] = (Texture2D)Resources.Load("settingsbar/pic_2history");
    }
}
