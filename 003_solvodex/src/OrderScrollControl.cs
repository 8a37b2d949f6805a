/*
 * Shows the user's orders in an EnhancedScroller and loads them page by page from the order
 * service. On the first Update after each enable, QueryOrderlist requests page 1 if AccountManager
 * has a user id and a session. If the user is only logged in, it asks AccountManager for a session
 * and reruns once one arrives; otherwise it shows a no-data image. ParseJsonData sizes _data to
 * the server's total count on page 1 and writes each page's items at their overall positions. When
 * the scroller asks for a row whose slot is still empty, GetCellView works out which server page
 * holds it, requests it, and pauses scrolling until the reply is parsed. Only one request is in
 * flight at a time, in _jsonDataReq.
 */
using UnityEngine;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using MiniJSON;
using solvodex;
using System.Collections.Generic;

/// <summary>
/// Acts as the scroller's delegate, supplying the row count, the fixed row height and the bound
/// cell views.
/// </summary>
class OrderScrollControl : MonoBehaviour, IEnhancedScrollerDelegate
{
    //翻页控制
    private PageTurn _pageturn;
    private SolvodexUIRawImage _nodata;
    private SolvodexUISimpleButton _activiation;
    private string _orderurl;
    /// <summary>
    /// Indexed by overall row position; a null slot means that row's server page has not been
    /// parsed yet.
    /// </summary>
    private OrderItemData[] _data = null;
    public static OrderScrollControl instance;
    /// <summary>
    /// Static, so it is shared by every instance. OnEnable sets it and Update consumes it, so the
    /// query runs once per enable, on a frame after Start.
    /// </summary>
    private static bool bFirstRun = true;

    void Start()
    {
        _pageturn = this.GetComponentInChildren<PageTurn>();
        _pageturn.OnPage = OnChangePage;
        _activiation = this.GetComponentInChildren<SolvodexUISimpleButton>();
        _activiation.OnClick = OnClickActiviation;
        // The activation button stays disabled until QueryOrderlist actually sends a request.
        _activiation.enabled = false;
        // Requires a child transform named "nodata" holding a SolvodexUIRawImage.
        _nodata = transform.Find("nodata").GetComponent<SolvodexUIRawImage>();
        _nodata.enabled = false;
       
        // tell our scroller that this script will be its delegate
        myScroller.Delegate = this;
        instance = this;
    }

    void OnEnable()
    {
        // OnEnable runs before Start on the first activation, which is why the query waits for
        // Update instead of running here.
        bFirstRun = true;
        if (myScroller)
        {
            myScroller.gameObject.SetActive(true);
        }
    }

    void Update()
    {
        if (bFirstRun)
        {
            QueryOrderlist();

            bFirstRun = false;
        }
    }

    //click to open another window
    private void OnClickActiviation()
    {
        WindowData data = new WindowData();
        data.WinGroup = WindowGroup.WINDOW_GROUP_ACTIVIATION;

        transform.GetComponentInParent<LauncherApp>().ActiveWindowGroup(data);
    }

    private void QueryOrderlist()
    {
        // Both the user id and the session id are needed to build the request; either one missing
        // falls through to the branches below.
        if (!string.IsNullOrEmpty(AccountManager.Instance._id) 
            && !string.IsNullOrEmpty(AccountManager.Instance._sessionid))
        {
            _orderurl = "m.api.shop.example/order/getOrderList?";
            _orderurl += "userid=";
            _orderurl += AccountManager.Instance._id;
            _orderurl += "&sessid=";
            _orderurl += AccountManager.Instance._sessionid;
            // pageindex is appended last with value 1. BrowseNextPage later rewrites this value in
            // place.
            _orderurl += "&pageindex=1";
            SendHttpRequest(_orderurl);
            _activiation.enabled = true;
            
        }
        else if (AccountManager.Instance._islogin)
        {
            // Passes itself as the callback, so the query restarts from page 1 once AccountManager
            // stores a session id.
            AccountManager.Instance.RereshSessionId(QueryOrderlist);
        }
        else
        {
            ProcessNoData();
        }
    }

    /// <summary>
    /// Cancels and drops the pending request, then resets the button, the no-data image and the
    /// scroller so the next enable starts empty.
    /// </summary>
    void OnDisable()
    {
        if (_jsonDataReq != null)
        {
            _jsonDataReq.Cancel();
            _jsonDataReq = null;
        }

        _activiation.enabled = false;
        _nodata.enabled = false;
        myScroller.gameObject.SetActive(false);
        myScroller.ClearAll();
    }


    #region EnhancedScroll handlers
    /// <summary>
    /// Returns the server's total count rather than the number of items loaded, so rows from
    /// unloaded pages exist and trigger fetches.
    /// </summary>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return _totalNum;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every row is a fixed 162 units tall.
        return 162;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        bool bOutofIndex = false;
        // first, we get a cell from the scroller by passing a prefab.
        // if the scroller finds one it can recycle it will do so, otherwise
        // it will create a new cell.
        OrderIcon cellView = scroller.GetCellView(cellviewPrefab) as OrderIcon;
        if (cellView != null)
        {
            // An index beyond _data gets no ItemData and does not set bOutofIndex. Only an
            // in-range null slot triggers a page fetch.
            if (dataIndex < _data.Length)
            {
                if (null != _data[dataIndex])
                {
                    cellView.ItemData = _data[dataIndex];
                }
                else
                {
                    bOutofIndex = true;
                }
            }

            cellView.DataIndex = dataIndex;       
        }

        if (bOutofIndex)
        {
            // Converts the 1-based row number into a server page number, using the page-1 item
            // count as the page size.
            int currServerPage = GenerateCurrServerPage(dataIndex + 1, _cacheSize);
             
            // ScrollPause doubles as the in-flight guard: while a page is loading, further empty
            // rows do not request it again. ParseJsonData clears it.
            if (currServerPage <= _totalServerPages && !myScroller.ScrollPause)
            {
                BrowseNextPage(currServerPage);
                myScroller.ScrollPause = true;
            }
        }

        return cellView;
    }

    /// <summary>
    /// Returns null both for out-of-range indices and for rows whose page has not been loaded.
    /// </summary>
    public OrderItemData GetOrderData(int dataIndex)
    {
        if (dataIndex < _data.Length)
        {
            return _data[dataIndex];
        }

        return null;
    }

    private int GenerateCurrServerPage(int number, int size)
    {
        int pageNum = number / size;

        // This is a ceiling division. With size 10, row number 26 gives 26 / 10 = 2 with remainder
        // 6, so page 3. Row number 20 gives exactly 2, so page 2.
        return (number % size == 0) ? pageNum : pageNum + 1;
    }

    #endregion

    #region private methods
    /// <summary>
    /// Hides the page-turn arrows and the scroller and shows the no-data image; callers set
    /// _totalNum to 0 first when the list must be emptied.
    /// </summary>
    private void ProcessNoData()
    {
        _pageturn.OnVisible(false);
        _nodata.enabled = true;
        myScroller.gameObject.SetActive(false);
    }
    
    //click left or right button for page turning.
    private void OnChangePage(int index)
    {
        // 1 and -1 set snap offsets for forward and back paging. Any other value keeps the
        // previous offsets but still snaps.
        if (index == 1)
        {
            myScroller.snapWatchOffset = 1f;
            myScroller.snapCellCenterOffset = 0f;
        }
        else if (index == (-1))
        {
            myScroller.snapWatchOffset = -1f;
            myScroller.snapCellCenterOffset = -1f;
        }

        myScroller.snapUseCellSpacing = true;
        myScroller.Snap();
    }

    //如果没有缓存该页的list，再发送请求，请求下一页数据
    private void BrowseNextPage(int pageIndex)
    {
        string strPage = pageIndex.ToString();
        // "pageindex=" is 10 characters, hence every +10. For "...&pageindex=1", the digits from
        // foundIndex + 10 to the next '&' or the end (here "1") are replaced with the new page,
        // for example "3".
        int foundIndex = _orderurl.IndexOf("pageindex=");
        if (foundIndex != -1)
        {
            int pageValueLen = 0;
            int ampersand = _orderurl.IndexOf('&', foundIndex);
            if (ampersand != (-1))
            {
                pageValueLen = ampersand - (foundIndex + 10);
            }
            else
            {
                pageValueLen = (_orderurl.Length - (foundIndex + 10));
            }
            _orderurl = _orderurl.Remove(foundIndex + 10, pageValueLen);
            _orderurl = _orderurl.Insert(foundIndex + 10, strPage);
        }
        else
        {
            // If the URL has no pageindex parameter, one is appended with '?' or '&', depending on
            // whether a query string already exists.
            string separator = (-1 == _orderurl.IndexOf('?')) ? "?" : "&";
            _orderurl = _orderurl + separator + "pageindex=" + strPage;
        }
        
        Debug.Log(" current get order page: " + strPage);
        SendHttpRequest(_orderurl);
    }

    ResourceManager.StringRequest _jsonDataReq = null;
    private void SendHttpRequest(string url)
    {
        // A new request always replaces the pending one, so only the latest page reply is parsed.
        if (_jsonDataReq != null)
        {
            _jsonDataReq.Cancel();
        }

        // Callers pass the URL without scheme or host; the configured prefix is added here.
        string urlpre = "https://" + SolvodexSysCfg.Instance().GetUrlPrefix();
        url = urlpre + url;
        _jsonDataReq = ResourceManager.Instance.LoadString(url, delegate(string str, ResourceManager.HttpResponseCode ret)
        {
            // The response code is ignored; only the body text is parsed.
            this.ParseJsonData(str);
        });
    }

    private void ParseJsonData(string jsonData)
    {
        Debug.Log("query order list jsonData: " + jsonData);
        Dictionary<string, object> dict = Json.Deserialize(jsonData) as Dictionary<string, object>;
        // An unparsable reply only unpauses the scroller, so a later empty row can request the
        // page again.
        if (dict == null)
        {
            myScroller.ScrollPause = false;
            return;
        }

        //第一行解析归档成功与否码
        if (dict.ContainsKey("header"))
        {
            Dictionary<string, object> header = dict["header"] as Dictionary<string, object>;
            if (header.ContainsKey("retStatus"))
            {
                // Status "202" makes the control fetch a new session id and restart the whole list
                // from page 1.
                if (header["retStatus"].ToString() == "202")
                {
                    AccountManager.Instance.RereshSessionId(QueryOrderlist);
                    return;
                }
                else if (header["retStatus"].ToString() != "200")
                {
                    _totalNum = 0;
                    ProcessNoData();//显示no data
                    return;
                }
            }
        }
        if (dict.ContainsKey("page"))
        {
            Dictionary<string, object> pageInfo = dict["page"] as Dictionary<string, object>;
            // If the page block is missing, the previous page count, page index and total are
            // kept.
            _totalServerPages = int.Parse(pageInfo["pagecount"].ToString());
            _currentServerPage = int.Parse(pageInfo["pageindex"].ToString());
            _totalNum = int.Parse(pageInfo["count"].ToString());
        }

        if (_currentServerPage == 1)
        {
            // Page 1 reallocates the array to the total count, dropping every item cached from the
            // previous query.
            _data = new OrderItemData[_totalNum];
        }

        if (dict.ContainsKey("body"))
        {
            Dictionary<string, object> body = dict["body"] as Dictionary<string, object>;
            if (body.ContainsKey("orderlist"))
            {
                if (null != body["orderlist"])
                {
                    List<object> orders = body["orderlist"] as List<object>;
                    // The page-1 item count becomes the page size for all later offsets. For
                    // example, with 10 items on page 1, item 4 of page 3 lands at (3 - 1) * 10 + 4
                    // = 24.
                    if (_currentServerPage == 1)
                        _cacheSize = orders.Count;

                    for (int i = 0; i < orders.Count; i++)
                    {
                        OrderItemData orderData = new OrderItemData();
                        Dictionary<string, object> itemData = (orders[i] as Dictionary<string, object>);
                        if (itemData.ContainsKey("trade_no"))
                        {
                            // A missing trade_no stays unset and a null one becomes empty; the
                            // other fields below stay unset when missing or null.
                            if (null == itemData["trade_no"])
                                orderData.tradeNo = string.Empty;
                            else
                                orderData.tradeNo = itemData["trade_no"].ToString();
                        }
                        if (itemData.ContainsKey("status") && (null != itemData["status"]))
                        {
                            orderData.status = itemData["status"].ToString();
                        }
                        if (itemData.ContainsKey("title") && (null != itemData["title"]))
                        {
                            orderData.title = itemData["title"].ToString();
                        }
                        if (itemData.ContainsKey("price") && (null != itemData["price"]))
                        {
                            orderData.price = itemData["price"].ToString();
                        }
                        if (itemData.ContainsKey("addtime") && (null != itemData["addtime"]))
                        {
                            orderData.addTime = itemData["addtime"].ToString();
                        }
                        if (itemData.ContainsKey("orderid") && (null != itemData["orderid"]))
                        {
                            orderData.orderId = itemData["orderid"].ToString();
                        }
                        if (itemData.ContainsKey("appid") && (null != itemData["appid"]))
                        {
                            orderData.appId = itemData["appid"].ToString();
                        }
                        if (itemData.ContainsKey("images") && (null != itemData["images"]))
                        {
                            orderData.imgUrl = itemData["images"].ToString();
                        }
                        if (itemData.ContainsKey("classname") && (null != itemData["classname"]))
                        {
                            orderData.tag = itemData["classname"].ToString();
                        }

                        // Every parsed order gets the same PaySource value; the reply is not
                        // consulted for it.
                        orderData.pay = PaySource.EN_ALIPAY;
                        int index = (_currentServerPage - 1) * _cacheSize + i;
                        _data[index] = orderData;
                    }
                }
                else
                {
                    // A null orderlist is treated like an empty result.
                    _totalNum = 0;
                    ProcessNoData();
                    return;
                }
            }
        }

        myScroller.gameObject.SetActive(true);
        myScroller.ScrollPause = false;
        // Page 1 rebuilds the scroller and shows the page-turn arrows only when the rows span more
        // than one page. Later pages refresh only the active cell views.
        if (_currentServerPage == 1)
        {
            Debug.Log("order total num " + _totalNum + " list num: " +_data.Length);
            myScroller.ReloadData();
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
            myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.NORMAL);
        }
    }
    #endregion

    #region public variables
    /// <summary>
    /// Must be assigned before Start runs, since Start sets its Delegate without a null check.
    /// </summary>
    public EnhancedScroller myScroller;
    public OrderIcon cellviewPrefab;
    #endregion

    #region private variables
    /// <summary>
    /// Filled from the reply's page block: the number of server pages, the page just parsed, and
    /// the total order count.
    /// </summary>
    private int _totalServerPages = 0;
    private int _currentServerPage = 1;
    private int _totalNum = 0;
    /// <summary>
    /// The item count of page 1, used as the page size; it stays 0 until a first page with an order
    /// list is parsed.
    /// </summary>
    private int _cacheSize = 0;
    #endregion
}
