/*
 * Shows a paged grid of video or app posters, four per row, loaded as JSON from a store server. On
 * the first Update, after a Wi-Fi status of 1 or after the cache is cleared, it requests the list
 * that matches WinType; ParseVideoListJsonData sizes _data to the server's total count, fills the
 * category tags and writes the first page. The scroller asks for rows through the
 * IEnhancedScrollerDelegate callbacks; when a row reaches an empty slot, GeneratePosterDatas
 * requests the next server page and pauses the scroller until ParseItemList writes that page into
 * _data. Selecting a tag reloads from the tag's URL, and disabling clears everything unless
 * DontClearCache was called first.
 */
using UnityEngine;
using System;
using MiniJSON;
using EnhancedUI.EnhancedScroller;
using EnhancedUI;
using System.Collections;
using System.Collections.Generic;
using solvodex;

[DisallowMultipleComponent()]
public class VidAppListScroll : PosterWindow, IEnhancedScrollerDelegate
{
	/// <summary>
	/// Set in Start, so it refers to the most recently started instance.
	/// </summary>
	public static VidAppListScroll _instance;
    public EnhancedScroller myScroller;
    private ComRef<ClassScrollList> _classList;
	public VerticalPostsCollection _verPostsPrefab;
	private PageTurn _pageturn;
	/// <summary>
	/// One slot per server item, null until its page arrives; a null slot inside a visible row
	/// triggers the next page fetch.
	/// </summary>
	private VideoData[] _data;

	private const int ITEMS_PER_ROW = 4;
	/// <summary>
	/// Row count is the item count divided by ITEMS_PER_ROW, rounded up.
	/// </summary>
	private int _totalRows;
    /// <summary>
    /// Items per server page, taken from a fresh load's first page and used to map page numbers to
    /// _data indexes.
    /// </summary>
    private int _cacheSize;
	private int _totalServerPages;
	/// <summary>
	/// One-based page number taken from the last response.
	/// </summary>
	private int _currentServerPage;
	private int _totalItemNum;
	private bool _dontClearCache;
	/// <summary>
	/// Each request is kept so that starting a new one of the same kind cancels the pending one.
	/// </summary>
	private ResourceManager.StringRequest _itemListReq;
	private ResourceManager.StringRequest _videoListReq;

	/// <summary>
	/// True for a fresh list, which resizes _data and reloads the scroller; false when a further
	/// page is appended, which only refreshes visible cells.
	/// </summary>
	private bool _reload = true;
	/// <summary>
	/// Static, so the flag is shared by all instances; when set, the next Update requests the list
	/// again.
	/// </summary>
	private static bool _bFirstRun = true;
	private enum HttpRequestType
	{
		GET_3DVIDEO_LIST = 0,
    	GET_360VIDEO_LIST,
        GET_APP_LIST
    };

    public GameObject ObjVideoWindow;
    public GameObject ObjAppWindow;
    private GameObject _popWindow = null;

    private List<TagData> _tagData = new List<TagData>();
    private string _videoinfoUrl = string.Empty;

	// Use this for initialization
    void Start()
    {
    	base.Start();
    	_instance = this;
    	myScroller.Delegate = this;
		_pageturn = transform.Find("PageTurn").GetComponent<PageTurn>();
		_pageturn.OnPage = OnChangePage;
		// The lookup of the ClassScrollList child is handed to ComRef as a lambda.
		_classList = new ComRef<ClassScrollList>(() => {return transform.Find("ClassScrollList").GetComponent<ClassScrollList>();});
    }

	protected virtual void OnEnable()
	{
		_dontClearCache = false;
		GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.WIFI_STATUS_CALLBACK, WifiStateChange);
		// Waiting until the end of the frame lets the scroller's children exist before every
		// material under it is set to ZTest Always.
		StartCoroutine(RefreshMaterialZTest());
	}

	private IEnumerator RefreshMaterialZTest()
	{
		yield return new WaitForEndOfFrame();
		SolvodexUIUtils.SetEachZTestMode(myScroller.gameObject, GUIZTestMode.Always);
	}

	/// <summary>
	/// Rounds up: 10 items with a page size of 4 give 3.
	/// </summary>
	private int CalcPageCount(int itemCount, int pageSize)
    {
		int q = itemCount / pageSize;
		return itemCount % pageSize == 0 ? q : q + 1;
	}

    private void UpdateContent(List<VideoData> list)
	{
		// _data is null before any page has been parsed and after ClearCache, so a late response
		// is dropped.
		if (_data == null)
		{
			return;
		}

		for(int i = 0; i < list.Count; ++i)
		{
			// Page 3 with a page size of 12 puts item 0 at index 24; the long keeps the
			// multiplication from overflowing int, and indexes outside _data are skipped.
			long index = (long)(_currentServerPage - 1) * _cacheSize + i;
			if (index < 0 || index >= _data.Length)
			{
				continue;
			}
			_data[index] = list[i];
		}
		// Unpausing allows GeneratePosterDatas to request the next page again.
		myScroller.ScrollPause = false;
		if (_reload)
		{
			myScroller.ReloadData();
			if (myScroller.IsSingelPage()) {
				_pageturn.OnVisible(false);
			} else {
				_pageturn.OnVisible(true);	
			}
		}
		else
		{
			myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.NORMAL);
		}	
	}

	private void Update()
	{
		base.Update();

		// The request is sent once per set of the flag; any other WinType sends nothing but still
		// clears it.
		if(_bFirstRun)
		{
			if (WinType == WindowType.WINDOW_TYPE_3DVIDEO) {
				SendHttpRequest(HttpRequestType.GET_3DVIDEO_LIST);
			} else if (WinType == WindowType.WINDOW_TYPE_360VIDEO) {
				SendHttpRequest(HttpRequestType.GET_360VIDEO_LIST);
			}else if (WinType == WindowType.WINDOW_TYPE_APP) {
				SendHttpRequest(HttpRequestType.GET_APP_LIST);
			} 
			_bFirstRun = false;
		}
	}

	protected virtual void OnDisable()
	{

		GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.WIFI_STATUS_CALLBACK, WifiStateChange);
		// DontClearCache skips clearing only once; the flag resets here.
		if (_dontClearCache)
		{
			_dontClearCache = false;
		}
		else
		{		
			ClearCache();
		}
	}

	protected void OnChangePage(int index)
	{
		// +1 and -1 select the snap offsets for the next and previous page; any other index keeps
		// the previous offsets.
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

	public void WifiStateChange(MessageBase message)
	{
		MessageWifiStatus wifi_message = (MessageWifiStatus)message;
		// A status of 0x01 marks the list to be fetched again on the next Update.
		if (wifi_message.state == 0x01)
		{
			_bFirstRun = true;
		}
	}

	//dont clear cache one time
	public void DontClearCache()
	{
		Debug.Log("VidAppListScroll DontClearCache.");
		_dontClearCache = true;
		// The scroller is told as well, so both keep their cached content through the next
		// disable.
		myScroller.DontClearCache();
	}

	private void ClearCache()
	{
		myScroller.ClearAll();
		_classList.Ref.ClearAll();
		_totalServerPages = 0;
		_currentServerPage = 0;
		_totalItemNum      = 0;
		_data = null;
		// Setting _bFirstRun makes the next Update request the list from scratch.
		_bFirstRun = true;
		_reload = true;

		_totalRows = 0;
		_cacheSize = 0;
	}

	protected void OnPosterClick(PosterData data)
    {
        VideoData videoinfo = data as VideoData;
        // Only one popup is open at a time; each close callback clears _popWindow so another can
        // open.
        if (_popWindow == null)
        {
            if(WinType == WindowType.WINDOW_TYPE_3DVIDEO) {
                _popWindow = GetComponentInParent<LauncherApp>().OpenPopupVideoInfo(ObjVideoWindow, videoinfo.VideoUrl, ()=>{_popWindow=null;});
            } else if( WinType == WindowType.WINDOW_TYPE_360VIDEO) {
                _popWindow = GetComponentInParent<LauncherApp>().OpenPopupVideoInfo(ObjVideoWindow, videoinfo.VideoUrl,()=>{_popWindow=null;});
            } else if(WinType == WindowType.WINDOW_TYPE_APP) {
                // For apps, VideoUrl holds the getAppInfo URL built while parsing.
                _popWindow = GetComponentInParent<LauncherApp>().OpenPopupAppInfo(ObjAppWindow, videoinfo.VideoUrl,()=>{_popWindow=null;});
            }
        }
    }

    private void OnTagSelect(string tag) {
        Debug.Log("VideoList OnTagSelect " + tag);
        // The tag string is used directly as the request URL and saved so BrowseNextPage can add a
        // pageindex to it.
        _reload = true;
        SendHttpRequest(tag);
        _videoinfoUrl = tag;
    }

	/// <summary>
	/// Same rounding up as CalcPageCount: a one-based item number of 13 with a page size of 12
	/// falls on page 2.
	/// </summary>
	private int GenerateCurrServerPage(int number, int size)
	{
		int q = number / size;
		return number % size == 0 ? q : q + 1;
	}

	//@callback
	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return _totalRows;
	}

	//@callback
	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		// Every row has the same fixed height.
		return 349f;
	}

	//@callback
	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		// This empty list is replaced by GeneratePosterDatas below.
		SmallList<PosterData> _posterDataList = new SmallList<PosterData>();
		VerticalPostsCollection cell = scroller.GetCellView(_verPostsPrefab) as VerticalPostsCollection;
		cell.usage = VerticalPostsCollection.CollectionUsage.ListWindow;
		_posterDataList = GeneratePosterDatas(dataIndex);
		if (null != cell)
		{
			// The posters are filled in by a coroutine, so the cell may be shown before its images
			// load.
			StartCoroutine(cell.SetPostsData(_posterDataList, dataIndex));
		}
		return cell;
	}

	/// <summary>
	/// Gathers the four items for a row, sets their click handler, and requests the next server
	/// page if the row reaches a slot that has not been loaded.
	/// </summary>
	public SmallList<PosterData> GeneratePosterDatas(int index) {
		bool needNextPage = false;
    	int offsetIndex = index * ITEMS_PER_ROW;

		SmallList<PosterData> list = new SmallList<PosterData>();
		for (int i = 0; i < ITEMS_PER_ROW; ++i) {
			// Slots past the end of _data are skipped, so the last row can be shorter; a null slot
			// ends the row early.
			if (offsetIndex < _data.Length) {
    			if (_data[offsetIndex] != null) {
        			PosterData d = _data[offsetIndex];
					d.OnClick = this.OnPosterClick;
					list.Add(d);
				} else {
					needNextPage = true;
					break;
				}
			}
			++offsetIndex;
		}
		
		if (needNextPage) {
			// offsetIndex is the empty slot's index, so +1 makes it a one-based count: with 12
			// items per page, slot 12 gives GenerateCurrServerPage(13, 12) = 2.
			int nextServerPageIndex = GenerateCurrServerPage(offsetIndex + 1, _cacheSize);
        	// ScrollPause keeps one next-page request at a time in flight; UpdateContent clears
        	// it, and ParseItemList clears it on failure.
        	if (nextServerPageIndex <= _totalServerPages && !myScroller.ScrollPause)
        	{
            	BrowseNextPage(nextServerPageIndex);
            	myScroller.ScrollPause = true;
			}
		}
		
		return list;
	}

    private void UpdateClassList() {
        _classList.Ref.ClearAll();    
        _classList.Ref.AddTags(_tagData);
        _classList.Ref.InitClass();
        _classList.Ref.OnSelectTag = OnTagSelect;
    }

    private void BrowseNextPage(int pageIndex) {
        string pageIndexString = pageIndex.ToString();
        // "pageindex=" is 10 characters, so its value starts at indexofpageindex + 10 and ends at
        // the next '&' or at the end; "list?pageindex=2&x=1" becomes "list?pageindex=3&x=1" for
        // page 3.
        int indexofpageindex = _videoinfoUrl.IndexOf("pageindex=");
        if(indexofpageindex != -1) {
            int insertposition = 0;
            int nextpostion = _videoinfoUrl.IndexOf('&', indexofpageindex);
            if(nextpostion != -1) {
                insertposition = nextpostion - (indexofpageindex + 10);
            } else {
                insertposition = _videoinfoUrl.Length - (indexofpageindex + 10);
            }
            _videoinfoUrl = _videoinfoUrl.Remove(indexofpageindex + 10, insertposition);
            _videoinfoUrl = _videoinfoUrl.Insert(indexofpageindex + 10, pageIndexString);
        }  else {
            // With no pageindex, the parameter is added with '?' or '&', depending on whether a
            // query string already exists.
            string conectsign = _videoinfoUrl.IndexOf('?') == -1 ? "?" : "&";
            _videoinfoUrl = _videoinfoUrl + conectsign + "pageindex=" + pageIndexString;  
        }
        Debug.Log(" current videoUrl: " + _videoinfoUrl);
        // Appending mode makes ParseItemList keep the existing _data and write the page into its
        // slots.
        _reload = false;
        SendHttpRequest(_videoinfoUrl);
    }

	private void SendHttpRequest(string url)
	{
		// Any pending item-list request is cancelled first; the callback parses the body whatever
		// the response code.
		if (_itemListReq != null)
		{
			_itemListReq.Cancel();
		}
		_itemListReq = ResourceManager.Instance.LoadString(url, delegate(string str, ResourceManager.HttpResponseCode ret)
		{
			ParseItemList(str);
		});
	}

	private void SendHttpRequest(HttpRequestType type)
	{
        Debug.Log("Video List SendHttpRequest "  + type);
		if (_videoListReq != null)
		{
			_videoListReq.Cancel();
		}

    	// The host prefix comes from SolvodexSysCfg; each list URL is stored in _videoinfoUrl so
    	// later page requests build on it.
    	string fullPrefix = "http://" + SolvodexSysCfg.Instance().GetUrlPrefix();
		switch (type)
		{
			case HttpRequestType.GET_3DVIDEO_LIST:
                _videoinfoUrl = fullPrefix + "m.api.vrstore.example/rom/getMovieList";
				_videoListReq = ResourceManager.Instance.LoadString(_videoinfoUrl, delegate(string str, ResourceManager.HttpResponseCode ret)
				{
					ParseVideoListJsonData(str);
				});
				break;
			case HttpRequestType.GET_360VIDEO_LIST:
				_videoinfoUrl = fullPrefix + "m.api.vrstore.example/rom/getAllMovieList";
				_videoListReq = ResourceManager.Instance.LoadString(_videoinfoUrl, delegate(string str, ResourceManager.HttpResponseCode ret)
				{
					ParseVideoListJsonData(str);
				});
				break;
            case HttpRequestType.GET_APP_LIST:
                _videoinfoUrl = fullPrefix + "m.api.vrstore.example/rom/getApplist";
                _videoListReq = ResourceManager.Instance.LoadString(_videoinfoUrl, delegate(string str, ResourceManager.HttpResponseCode ret)
                {
                    ParseVideoListJsonData(str);
                });
                break;
			default:
				break;
		}

        Debug.Log("_videoInfoUrl is" + _videoinfoUrl);
	}

    private void ParseVideoListJsonData(string jsonData)
    {
		// An empty body leaves the current state unchanged.
		if (string.IsNullOrEmpty(jsonData))
		{
			Debug.Log("json data is null");
			return;
		}
		
        List<VideoData> nowdatas = new List<VideoData>();
        Dictionary<string, object> json = Json.Deserialize(jsonData) as Dictionary<string, object>;
        if (json.ContainsKey("header"))
        {
            Dictionary<string, object> header = json["header"] as Dictionary<string, object>;
            if (header.ContainsKey("retStatus"))
            {
                // A retStatus other than "200" drops the response; a missing header or retStatus
                // is accepted.
                if ("200" != header["retStatus"].ToString())
                {
                    return;
                }
            }
        }

		if (json.ContainsKey("page"))
		{
			Dictionary<string, object> page = json["page"] as Dictionary<string, object>;
			// Here _data is always reallocated; a count of 30 gives 30 empty slots and 8 rows, and
			// a negative count is clamped to 0.
			_totalServerPages = Int32.Parse(page["pagecount"].ToString());
			_currentServerPage = Int32.Parse(page["pageindex"].ToString());
			_totalItemNum = Math.Max(0, Int32.Parse(page["count"].ToString()));
			_totalRows = CalcPageCount(_totalItemNum, ITEMS_PER_ROW);
			_data = new VideoData[_totalItemNum];
		}

        if (json.ContainsKey("body"))
        {
            Dictionary<string, object> body = json["body"] as Dictionary<string, object>;
            if(body.ContainsKey("class")) {
              // Tags from the response replace the previous tag list.
              _tagData.Clear();
              List<object> tagjson = body["class"] as List<object>;
              for(int i = 0; i < tagjson.Count; ++i) {
                  TagData tag = new TagData();
                  Dictionary<string, object> node = tagjson[i] as Dictionary<string, object>;
                  if(node.ContainsKey("classid")) {
                     tag.id = node["classid"].ToString();
                  }
                  if(node.ContainsKey("url")) {
                     tag.url = node["url"].ToString();
                  }
                  if(node.ContainsKey("name")) {
                     tag.title = node["name"].ToString();
                  }
                  _tagData.Add(tag);
              }
            }


            if(body.ContainsKey("movieList")) {
                List<object> videoList = body["movieList"] as List<object>;
                for (int i = 0; i < videoList.Count; i++) {
                    VideoData vdata = new VideoData();
                    Dictionary<string, object> node = videoList[i] as Dictionary<string, object>;
                    if(node.ContainsKey("id")) {
                        vdata.VideoId = node["id"].ToString();
                    }
                    if(node.ContainsKey("url")) {
                        vdata.VideoUrl = node["url"].ToString();
                    }
                    if(node.ContainsKey("chinesename")) {
                        vdata.ImageText = node["chinesename"].ToString();
                    }
                    if(node.ContainsKey("images")) {
                        vdata.ImageUrl = node["images"].ToString();
                    }
                    nowdatas.Add(vdata);
                }
            }

            if(body.ContainsKey("appList")) {
                List<object> appList = body["appList"] as List<object>;
                for(int i = 0; i < appList.Count; i++) {
                    VideoData vdata = new VideoData();
                    Dictionary<string, object> node = appList[i] as Dictionary<string, object>;
                    if(node.ContainsKey("id")) {
                        vdata.VideoId = node["id"].ToString();
                        // For apps, VideoUrl defaults to a getAppInfo URL built from the id and is
                        // overridden by "url" when one is present.
                        vdata.VideoUrl = "http://" + SolvodexSysCfg.Instance ().GetUrlPrefix () 
                                        + "m.api.vrstore.example/rom/getAppInfo?id=" + node["id"].ToString();
                    }
                    if(node.ContainsKey("url")) {
                        vdata.VideoUrl = node["url"].ToString();
                    }
                    if(node.ContainsKey("title")) {
                        vdata.ImageText = node["title"].ToString();
                    }
                    if(node.ContainsKey("images")) {
                        vdata.ImageUrl = node["images"].ToString();
                    }
                    nowdatas.Add(vdata);
                }
            }

        }
        // The size of the first page sets the page size used to place all later pages.
        _cacheSize = nowdatas.Count;
        // The tag list is rebuilt and OnTagSelect is registered again on every full parse.
        UpdateClassList();
		UpdateContent(nowdatas);
	}

	private void ParseItemList(string jsonData)
	{
		if (string.IsNullOrEmpty(jsonData))
		{
			Debug.Log("json data is null");
			// On failure the scroller is unpaused so a later row can retry the request.
			myScroller.ScrollPause = false;
			return;
		}

        Debug.Log("ParseItemList JsonData: " + jsonData);

		List<VideoData> nowdatas = new List<VideoData>();
		Dictionary<string, object> json = Json.Deserialize(jsonData) as Dictionary<string, object>;
		if (json.ContainsKey("header"))
		{
			Dictionary<string, object> header = json["header"] as Dictionary<string, object>;
			if (header.ContainsKey("retStatus"))
			{
				if ("200" != header["retStatus"].ToString())
				{
                    Debug.Log("ParseItemList failed, retStatus: " + header["retStatus"].ToString());
					myScroller.ScrollPause = false;
					return;
				}
			}
		}

		if (json.ContainsKey("page"))
		{
			Dictionary<string, object> page = json["page"] as Dictionary<string, object>;
			_totalServerPages = Int32.Parse(page["pagecount"].ToString());
			_currentServerPage = Int32.Parse(page["pageindex"].ToString());
			_totalItemNum = Math.Max(0, Int32.Parse(page["count"].ToString()));
			// Only a fresh load, such as a tag selection, resizes _data; appended pages reuse the
			// existing slots.
			if (_reload)
			{
				_totalRows = CalcPageCount(_totalItemNum, ITEMS_PER_ROW);
				_data = new VideoData[_totalItemNum];
			}
		}

		if (json.ContainsKey("body"))
		{
			Dictionary<string, object> body = json["body"] as Dictionary<string, object>;

			if(body.ContainsKey("movieList")) {
       		    List<object> videoList = body["movieList"] as List<object>;
				if (videoList.Count == 0)
				{
        			Debug.Log("ParseItemList movielist count == 0");
				}
				for (int i = 0; i < videoList.Count; i++) {
					VideoData vdata = new VideoData();
					Dictionary<string, object> node = videoList[i] as Dictionary<string, object>;
					if(node.ContainsKey("id")) {
						vdata.VideoId = node["id"].ToString();
					}
					if(node.ContainsKey("url")) {
						vdata.VideoUrl = node["url"].ToString();
					}
					if(node.ContainsKey("chinesename")) {
						vdata.ImageText = node["chinesename"].ToString();
					}
					if(node.ContainsKey("images")) {
						vdata.ImageUrl = node["images"].ToString();
					}
					if (node.ContainsKey ("isnew")) {
						// "isnew" is parsed as an integer, and any non-zero value shows the corner
						// badge.
						vdata.ShowCorner = Convert.ToBoolean(Int32.Parse (node ["isnew"].ToString ()));
					}
					nowdatas.Add(vdata);
				}
			}

			if(body.ContainsKey("appList")) {
				List<object> appList = body["appList"] as List<object>;
				for(int i = 0; i < appList.Count; i++) {
					VideoData vdata = new VideoData();
					Dictionary<string, object> node = appList[i] as Dictionary<string, object>;
					if(node.ContainsKey("id")) {
						vdata.VideoId = node["id"].ToString();
						// Unlike in ParseVideoListJsonData, an app entry here always keeps the URL
						// built from its id.
						vdata.VideoUrl = "http://" + SolvodexSysCfg.Instance ().GetUrlPrefix () 
										+ "m.api.vrstore.example/rom/getAppInfo?id=" + node["id"].ToString();
					}
					if(node.ContainsKey("title")) {
						vdata.ImageText = node["title"].ToString();
					}
					if(node.ContainsKey("images")) {
						vdata.ImageUrl = node["images"].ToString();
					}
					nowdatas.Add(vdata);
				}
			}

			// The page size is updated only on a fresh load, so appended pages keep the first
			// page's size.
			if (_reload)
			{
				_cacheSize = nowdatas.Count;
			}
		}
		UpdateContent(nowdatas);
	}
}
