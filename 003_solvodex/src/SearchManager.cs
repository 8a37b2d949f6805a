/*
 * Drives a two-page search window: an entry page with an on-screen keyboard and a result page that
 * lists matching videos in a scrolling grid, three to a row. SearchManager wires the keyboard and
 * the information bar when the search button is clicked, switches between the pages and registers
 * back-key handlers. Submitting a keyword passes it to SearchResultListController, which resets
 * its state, requests the first result page over HTTP and parses the JSON into an array sized to
 * the total result count. The scroller builds rows on demand, and when a row meets a slot not yet
 * loaded, the next page is requested while ScrollPause holds off further page loads.
 */
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using EnhancedUI.EnhancedScroller;
using solvodex;

public class SearchManager : MonoBehaviourSingleton<SearchManager> {

    private GameObject EnterPage;
    private GameObject ResultPage;

    private KeyboardManager keyboard;

    private SolvodexUISimpleButton informationBarReturn;
    private SolvodexUIText informationBarText;

    private SolvodexUISimpleButton searchEntry;

    public string SearchKeyword {
        get;
        private set;
    }

    /// <summary>
    /// Disables the calling button until the module closes. InitSearchWindow must run before
    /// ShowEnterPage, because the page and keyboard fields stay null until it has looked them up.
    /// </summary>
    public void OnEntryClick(SolvodexUISimpleButton _searchEntry) {
        this.searchEntry = _searchEntry;
        this.searchEntry.enabled = false;

        WindowData data = new WindowData();
        data.WinGroup = WindowGroup.WINDOW_GROUP_SEARCH;
        LauncherApp.Instance.ActiveWindowGroup(data);

        InitSearchWindow();
        InputMessageCenter.Instance.PostBackKeyHandler(InputHandlerType.BackKey, SearchModuleCloseHandle);
        ShowEnterPage();
    }

    /// <summary>
    /// Also serves as the result page's back-key handler. When the entry page is already active it
    /// returns false and leaves the keyboard untouched.
    /// </summary>
    bool ShowEnterPage() {
        if (EnterPage.activeSelf == true) {
            return false;
        }

        keyboard.AwakeKeyboard(null);
        keyboard.keyboardInputManager.ClearInputPanel();
        keyboard.keyboardInputManager.DefaultText = LocalStrings.Instance().Get(51457);

        EnterPage.SetActive(true);
        ResultPage.SetActive(false);
        return true;
    }

    /// <summary>
    /// Re-registers the back key so that it goes back to the entry page instead of closing the
    /// module. SearchKeyword is set before StartSearch because the information bar reads it once
    /// the result count arrives.
    /// </summary>
    void ShowResultPage(string keyword) {
        InputMessageCenter.Instance.PostBackKeyHandler(InputHandlerType.BackKey, ShowEnterPage);
        SearchKeyword = keyword;
        EnterPage.SetActive(false);
        ResultPage.SetActive(true);
        ResultPage.GetComponentInChildren<SearchResultListController>(true)
                    .StartSearch(keyword);
    }

    /// <summary>
    /// Looks the pages up by child path each time the window opens. Passing true to
    /// GetComponentInChildren finds the keyboard even while its page is inactive.
    /// </summary>
    void InitSearchWindow() {

        EnterPage = transform.Find("SearchPage").gameObject;
        ResultPage = transform.Find("ResultPage").gameObject;

        keyboard = transform.GetComponentInChildren<KeyboardManager>(true);
        keyboard.OnCompleteEntry = ShowResultPage;
        keyboard.OnRetun = delegate() {
            SearchModuleCloseHandle();
        };

        Transform informationbarTrans = transform.Find("ResultPage/ResultInformationBar");
        this.informationBarReturn = informationbarTrans.GetComponentInChildren<SolvodexUISimpleButton>();
        informationBarReturn.OnClick = delegate() {
            ShowEnterPage();
        };

        this.informationBarText = informationbarTrans.GetComponentInChildren<SolvodexUIText>();
    }

    /// <summary>
    /// With the keyword cat and 12 results, the bar shows "cat" in quotes, then 12, then a
    /// localized suffix.
    /// </summary>
    public void UpdateInformationBar(int resultCount) {
        this.informationBarText.TextString = "\"" + SearchKeyword + "\"" + resultCount.ToString() + LocalStrings.Instance().Get(51449);
    }

    /// <summary>
    /// Re-enables the search button, hides the entry page and passes on the launcher's result as
    /// the back-key handler's result.
    /// </summary>
    private bool SearchModuleCloseHandle() {

        this.searchEntry.enabled = true;
        EnterPage.SetActive(false);
        return LauncherApp.Instance.TryReturnToLastPage();
    }

}

public class SearchResultListController : MonoBehaviourSingleton<SearchResultListController>, IEnhancedScrollerDelegate {

    string currentKeyword;

    int totalPageNum = 0;
    int perPageItemNum = 0;

    /// <summary>
    /// Items are grouped into rows of this size, so 10 results make ceil(10 / 3) = 4 rows, the last
    /// holding one poster.
    /// </summary>
    int ITEMS_PER_ROW = 3;
    int totalRowNum = 0;
    int _totalItemNum = 0;

    ResourceManager.StringRequest _strReq;
    VideoData[] totalResultData;

    /// <summary>
    /// True while the first page is loading, so its response rebuilds the whole list. Later pages
    /// set it false, so only the visible cells are refreshed.
    /// </summary>
    bool reloadFromBeginning = true;

    PageTurn pageTurn;

    public EnhancedScroller myScroller;
    public EnhancedScrollerCellView ResultItemPerRow;

    public GameObject videoInfoWindow;

    /// <summary>
    /// The setter recomputes the row count and updates the information bar. InitSearchData writes
    /// _totalItemNum directly, which resets the count without touching the bar.
    /// </summary>
    private int totalItemNum {

        get {
            return this._totalItemNum;
        }
        set {
            _totalItemNum = value;
            this.totalRowNum = CalcRowCount(_totalItemNum);
            SearchManager.Instance.UpdateInformationBar(_totalItemNum);
        }
    }

    public void StartSearch(string searchKeyword) {
        InitSearchData();
        SendHttpRequest(searchKeyword);

    }

	/// <summary>
	/// A null pageIndex requests the first page. The keyword is stored only when it is non-empty,
	/// and later page loads pass currentKeyword back in. Any request still pending is cancelled
	/// before the new one starts.
	/// </summary>
	void SendHttpRequest(string searchKeyword, string pageIndex = null) {

		if (_strReq != null) {
			_strReq.Cancel();
		}

        if (!string.IsNullOrEmpty(searchKeyword)) {
            currentKeyword = searchKeyword;
        }

        string requestUrl = "http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.zenbetia.com/rom/search?keyword=";
        requestUrl += WWW.EscapeURL(searchKeyword);
        if (!string.IsNullOrEmpty(pageIndex)) {
            requestUrl = requestUrl + "&pageindex=" + pageIndex;
        }

        Debug.Log("requestUrl is" + requestUrl);

            _strReq = ResourceManager.Instance.LoadString (requestUrl, delegate(string resultJsonString, ResourceManager.HttpResponseCode ret) {
            if (ret == ResourceManager.HttpResponseCode.R_OK) {
                    ParseSearchResultList (resultJsonString);
            }
            else if (ret == ResourceManager.HttpResponseCode.R_NET_WORK_ERR) {
                // Response codes other than OK and network error only clear ScrollPause below.
                GUIMessageCenter.GetInstance().PostGUIMessage(new MessagePopNotification(MessageType.POP_NOTIFICATION_TIPS, LocalStrings.Instance().Get(51351), 3));
                // A later page that fails leaves the rows already loaded in place.
                if (reloadFromBeginning) {
                    totalItemNum = 0;
                    reloadSearchResult();
                }
            }
            // A failed request lets the next scroll ask for its page again.
            myScroller.ScrollPause = false;
			});
	}

    /// <summary>
    /// An empty body only clears the pause. When the "body" or "page" key is missing, the list
    /// stays empty or pageIndex stays 0.
    /// </summary>
    void ParseSearchResultList(string jsonString) {
        if (string.IsNullOrEmpty(jsonString)) {
            myScroller.ScrollPause = false;
            return;
        }

        List<VideoData> videoDatas = new List<VideoData>();
        Dictionary<string, object> totalDict = Json.Deserialize(jsonString) as Dictionary<string, object>;
        int pageIndex = 0;

        // parse body
        if (totalDict.ContainsKey("body")) {
            Dictionary<string, object> bodyDict = totalDict["body"] as Dictionary<string, object>;
            if (bodyDict.ContainsKey("movieList")) {
                List<object> movieList = bodyDict["movieList"] as List<object>;
                for (int i = 0; i < movieList.Count; i++) {
                    VideoData videoData = new VideoData();
                    Dictionary<string, object> movieDict = movieList[i] as Dictionary<string, object>;
                    if (movieDict.ContainsKey("landscapeimages")) {
                        videoData.ImageUrl = movieDict["landscapeimages"].ToString();
                    }
                    if (movieDict.ContainsKey("chinesename")) {
                        videoData.ImageText = movieDict["chinesename"].ToString();
                    }
                    if (movieDict.ContainsKey("id")) {
                        videoData.VideoId = movieDict["id"].ToString();
                    }
                    if (movieDict.ContainsKey("url")) {
                        videoData.VideoUrl = movieDict["url"].ToString();
                    }

                    videoDatas.Add(videoData);
                }
            }
        }

        // parse paginate
        if (totalDict.ContainsKey("page")) {

            Dictionary<string, object> paginateDict = totalDict["page"] as Dictionary<string, object>;
            this.totalPageNum = int.Parse(paginateDict["pagecount"].ToString());
            pageIndex = int.Parse(paginateDict["pageindex"].ToString());
            this.totalItemNum = int.Parse(paginateDict["count"].ToString());
            // The page size is taken once, from the first page parsed. If page 1 holds 20 items, a
            // final page of 5 still counts as 20 per page when placing items.
            perPageItemNum = (perPageItemNum == 0) ? videoDatas.Count : perPageItemNum;
        }

        UpdateContent(videoDatas, pageIndex);
    }

    void UpdateContent(List<VideoData> list, int currentPage) {
        // The array is sized to the total result count and grows if that count rises. Slots for
        // pages not yet fetched stay null, and GenerateRowPosterDatas treats a null slot as the
        // signal to load the next page.
        if (totalResultData == null || totalResultData.Length < totalItemNum) {
            totalResultData = new VideoData[totalItemNum];
        }
        for (int i = 0; i < list.Count; i++) {
            // Pages are numbered from 1, so item 3 of page 2 with 20 per page lands at (2 - 1) *
            // 20 + 3 = 23.
            int dataIndex = (currentPage - 1) * perPageItemNum + i;
            totalResultData[dataIndex] = list[i];
        }
        myScroller.ScrollPause = false;
        if (reloadFromBeginning) {
            reloadSearchResult();
        } else {
            myScroller.RefreshActiveCellViews();
        }
    }

    void reloadSearchResult() {
        this.myScroller.ReloadData();
        // The page-turn control is shown only when the rows do not fit on one screen.
        this.pageTurn.OnVisible(!this.myScroller.IsSingelPage());
    }

    /// <summary>
    /// Does nothing past the last page or while ScrollPause is set. Setting the pause right after
    /// sending keeps repeated row builds from requesting the same page again.
    /// </summary>
    void loadAnotherPage(int pageIndex) {
        if (pageIndex <= totalPageNum && !myScroller.ScrollPause) {
            reloadFromBeginning = false;
            SendHttpRequest(currentKeyword, pageIndex.ToString());
            myScroller.ScrollPause = true;
        }
    }

    /// <summary>
    /// The caller passes the index just past the current row. For example, row 6 starts at item 18;
    /// with 20 per page, ceil(21 / 20) gives page 2.
    /// </summary>
    int GetPageViaItemIndex(int ItemIndex) {

        int page = Mathf.CeilToInt(ItemIndex * 1f / perPageItemNum);
 
        Debug.Log("perPageItemNum is " + perPageItemNum);
        return page;
    }

    int CalcRowCount(int itemCount) {
        int counts = Mathf.CeilToInt(itemCount * 1f / ITEMS_PER_ROW);
        return counts;
    }

    protected void OnPosterClick(PosterData data) {

        VideoData videoData = data as VideoData;
        GetComponentInParent<LauncherApp>().OpenPopupVideoInfo(this.videoInfoWindow, videoData.VideoUrl);
    }

    #region IEnhancedScrollerDelegate implementation

	/// <summary>
	/// The scroller calls this for each row it shows, and dataIndex is the row index. Posters are
	/// filled in by a coroutine, so a returned cell may show its content after a short delay.
	/// </summary>
	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {

        SmallList<PosterData> _data = new SmallList<PosterData>();

        VerticalPostsCollection cellView = scroller.GetCellView(this.ResultItemPerRow) as VerticalPostsCollection;
        cellView.usage = VerticalPostsCollection.CollectionUsage.SearchResult;

        _data = GenerateRowPosterDatas(dataIndex);

        if (cellView != null) {
            StartCoroutine(cellView.SetPostsData(_data, dataIndex));
        }

        return cellView;
    }

    public SmallList<PosterData> GenerateRowPosterDatas(int rowIndex) {
        SmallList<PosterData> data = new SmallList<PosterData>();
        PosterData posterData = null;
        // Row r covers items r * 3 to r * 3 + 2, cut short at the end of the array.
        int dataStartPos = rowIndex * ITEMS_PER_ROW;
        bool isTotalDataComplete = false;

        for (int i = 0; i < ITEMS_PER_ROW; i++) {

            if (dataStartPos + i >= totalResultData.Length) {
                break;
            }
            if (totalResultData[dataStartPos + i] != null) {
                posterData = totalResultData[dataStartPos + i] as PosterData;
                posterData.OnClick = this.OnPosterClick;
                data.Add(posterData);
            } else {
                // A null slot belongs to a page not yet loaded, so the row stops there and the
                // flag set here triggers a page request.
                isTotalDataComplete = true;
                break;
            }
        }

        if (isTotalDataComplete == true) {
            loadAnotherPage(GetPageViaItemIndex(dataStartPos + ITEMS_PER_ROW));
        }

        return data;
    }

    /// <summary>
    /// Comes from the row count the totalItemNum setter last computed.
    /// </summary>
    public int GetNumberOfCells(EnhancedScroller scroller) {
        return totalRowNum;
    }

  public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
      // Every row has the same fixed height of 216.
      return 216;
  }

  /// <summary>
  /// The page-turn control passes 1 or -1. Any other value keeps the previous snap offsets, but the
  /// scroller still snaps and refreshes.
  /// </summary>
  private void OnChangePage(int index) {

      if (index == 1) {
          this.myScroller.snapWatchOffset = 1f;
          this.myScroller.snapCellCenterOffset = 0f;
      }
      else if (index == -1) {
          this.myScroller.snapWatchOffset = -1f;
          this.myScroller.snapCellCenterOffset = -1f;
      }

      this.myScroller.snapUseCellSpacing = true;
      this.myScroller.Snap();
      this.myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.ENABLE);
  }

  #endregion


    /// <summary>
    /// InitComponent runs first so that pageTurn is set before it is hidden. Clearing the array and
    /// page size makes the next response set both again.
    /// </summary>
    void InitSearchData() {
        InitComponent();

        myScroller.ClearAll();
        pageTurn.OnVisible(false);

        totalResultData = null;
        perPageItemNum = 0;
        totalPageNum = 0;
        _totalItemNum = 0;
        reloadFromBeginning = true;

    }
    /// <summary>
    /// A non-null pageTurn means setup has already run, so the delegate and page handler are wired
    /// only once per controller.
    /// </summary>
    void InitComponent() {

        if (pageTurn != null) {
            return;
        }

        myScroller.Delegate = this;

        pageTurn = transform.GetComponentInChildren<PageTurn>(true);
        pageTurn.OnPage = OnChangePage;
        pageTurn.OnVisible(false);

    }
}
