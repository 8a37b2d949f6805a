/*
 * Drives a video detail panel: assigning videoInfoUrl fetches JSON, parses it into a VideoInfo
 * plus a list of recommended videos, and pushes the fields into a VideoInfoLayout. The button
 * handlers wired in Start all act on the shared _item: favourite toggles an entry in an XML list
 * under the user data folder, play records a recent entry and requests a stream URL before opening
 * the cinema scene, and download queues an M3U8 job. The recommend button hands the parsed list to
 * a VideoRecommendWindow, which returns through RefreshInfoWindow. Start resolves the layout and
 * buttons that most methods use, and OnEnable waits for it through hasRunOnce.
 */
using UnityEngine;
using System.Collections;
using solvodex;
using System;
using System.Collections.Generic;
using LitJson;
using System.IO;

public class VideoInfoWindow : PosterWindow
{
    /// <summary>
    /// Backing field for videoInfoUrl; OnClickPlay also takes its query string from this URL.
    /// </summary>
    string _videoInfoUrl = string.Empty;
    /// <summary>
    /// Video currently shown, read by every button handler; while its id is empty, favourite,
    /// download and play return at once.
    /// </summary>
    VideoInfo _item;
    /// <summary>
    /// Filled by jsonClassData, passed to the recommend window in OnClickRecommend and then
    /// cleared.
    /// </summary>
    List<RecommendVideoItem> recommendVideoList;
    VideoInfoLayout _Layout;
    SolvodexUISimpleButton btnUp;
    SolvodexUISimpleButton btnDown;

    /// <summary>
    /// Copied into TipsData.showtime for both the favourite and the download tips.
    /// </summary>
    public int pauseTime;
    /// <summary>
    /// Fade length handed to the fade coroutines when a tip disappears.
    /// </summary>
    public float FadeTime;

    /// <summary>
    /// Pending detail request, cancelled when a new load starts or the window is disabled.
    /// </summary>
    ResourceManager.StringRequest _jsonDataReq;
    GameObject videoInfo;
    public string videoInfoUrl
    {
        get { return _videoInfoUrl; }
        // Assigning even the same URL clears _item and reloads. The old item is replaced by an
        // empty one before the new response arrives, so handlers in between see no id.
        set
        {
            _videoInfoUrl = value;
            _item = new VideoInfo();
            LoadContent(_videoInfoUrl);
        }
    }

    /// <summary>
    /// URL of the video the recommendation chain began from; OnClickRecommend sets it only while it
    /// is empty, and closing the recommend window reloads it.
    /// </summary>
    public string StartContentUrl = null;

    GameObject _recommendWindow;
    GameObject _LocalRecommendInfo;
    public GameObject RecommendWindowPrefab;
    GameObject CommentMask;
    /// <summary>
    /// Index 0 holds CommentButton's normal image and index 1 DetailButton's, so MarkHighlight(i)
    /// restores the button it un-highlights from slot i.
    /// </summary>
    Texture[] normalPicBackUp;
    /// <summary>
    /// Paired with normalPicBackUp: index 0 is CommentButton's label colour, index 1
    /// DetailButton's.
    /// </summary>
    Color[] OriColorBackUp;
    /// <summary>
    /// Index 0 is the not-favourite icon, index 1 the favourite icon.
    /// </summary>
    Texture[] FavouriteIcon;
    bool hasRunOnce;
    /// <summary>
    /// Play mode from UpdateContent, passed to the cinema loader and stored with downloads.
    /// </summary>
    int nPlayMode;
    /// <summary>
    /// True while the cinema scene opened by OnClickPlay is running; OnPopupBeforeClose uses it to
    /// keep this popup open.
    /// </summary>
    bool playingMovie;
    /// <summary>
    /// Blocks a second play request until the stream URL response arrives.
    /// </summary>
    bool IsHandlingPlayMovie;
    /// <summary>
    /// Set by SaveSettings and ScanFavXml to the full path of the XML file they last used.
    /// </summary>
    string _filePathFavo = string.Empty;

    protected override void Start()
    {
        base.Start();
        FavouriteIcon = new Texture[2];
        // Loads icon_fav0 and icon_fav1 into slots 0 and 1.
        for (int cnt = 0; cnt != 2; ++cnt)
        {
            FavouriteIcon[cnt] = (Texture2D)(Resources.Load(
            "windows/videoinfo/icon_fav" + cnt));
        }

        // This placeholder item exists only so that the handlers and the play path see empty
        // sources before the first load. videoInfoUrl replaces it with an empty item until parsing
        // succeeds.
        _item = new VideoInfo();
        recommendVideoList = new List<RecommendVideoItem>();

        videoInfo = transform.Find("VideoInfoLayout").gameObject;
        videoInfo.SetActive(true);
        _Layout = transform.Find("VideoInfoLayout").GetComponent<VideoInfoLayout>();
        // setup the initial texts of labels
        _Layout.StarLabel = LocalStrings.Instance().Get(51224);
        _Layout.SourceLabel = LocalStrings.Instance().Get(51220);
        _Layout.MovieTimeLabel = LocalStrings.Instance().Get(51222);
        _Layout.SummaryLabel = LocalStrings.Instance().Get(51404);

        SolvodexUISimpleButton btnFavorite = transform.Find("VideoInfoLayout/FavoriteButton").GetComponent<SolvodexUISimpleButton>();
        btnFavorite.LabelText = LocalStrings.Instance().Get(41153);
        btnFavorite.OnClick = OnClickFavorite;

        SolvodexUISimpleButton btnDownload = transform.Find("VideoInfoLayout/DownloadButton").GetComponent<SolvodexUISimpleButton>();
        btnDownload.LabelText = LocalStrings.Instance().Get(33003);
        btnDownload.OnClick = OnClickDownload;

        SolvodexUISimpleButton btnDetail = transform.Find("VideoInfoLayout/DetailButton").GetComponent<SolvodexUISimpleButton>();
        btnDetail.LabelText = LocalStrings.Instance().Get(51225);
        btnDetail.OnClick = OnClickDetail;

        SolvodexUISimpleButton btnComment = transform.Find("VideoInfoLayout/CommentButton").GetComponent<SolvodexUISimpleButton>();
        btnComment.LabelText = LocalStrings.Instance().Get(41325);
        btnComment.OnClick = OnClickComment;

        btnUp = transform.Find("VideoInfoLayout/PageUp").GetComponent<SolvodexUISimpleButton>();
        btnUp.OnClick = OnClickPageUp;
        btnUp.gameObject.SetActive(false);

        btnDown = transform.Find("VideoInfoLayout/PageDown").GetComponent<SolvodexUISimpleButton>();
        btnDown.OnClick = OnClickPageDown;
        btnDown.gameObject.SetActive(false);

        SolvodexUISimpleButton btnPlay = transform.Find("VideoInfoLayout/PlayButton").GetComponent<SolvodexUISimpleButton>();
        btnPlay.OnClick = OnClickPlay;

        SolvodexUISimpleButton btnRecommend = transform.Find("VideoInfoLayout/RecommendMovie").GetComponent<SolvodexUISimpleButton>();
        btnRecommend.OnClick = OnClickRecommend;

        // These backups must be taken before OnClickDetail below, since MarkHighlight overwrites
        // the buttons' normal images and colours.
        normalPicBackUp = new Texture[2];
        OriColorBackUp = new Color[2];
        SolvodexUISimpleButton commentBtn = transform.Find("VideoInfoLayout").Find("CommentButton").GetComponent<SolvodexUISimpleButton>();
        normalPicBackUp[0] = commentBtn.NormalImage;
        OriColorBackUp[0] = commentBtn.LabelFontColor;
        commentBtn = transform.Find("VideoInfoLayout").Find("DetailButton").GetComponent<SolvodexUISimpleButton>();
        normalPicBackUp[1] = commentBtn.NormalImage;
        OriColorBackUp[1] = commentBtn.LabelFontColor;
        // Keeps the play path from seeing null sources before any stream URL has been fetched.
        _item.szHDSource = string.Empty;
        _item.szSDSource = string.Empty;

        CommentMask = this.transform.Find("VideoInfoLayout/NoComment").gameObject;
        if (CommentMask != null)
        {
            CommentMask.SetActive(false);
        }
        Transform _recommendObj = transform.Find("VideoRecommendWindow");
        if (_recommendObj != null)
        {
            _LocalRecommendInfo = _recommendObj.gameObject;
        }
        // Opens on the detail tab; hasRunOnce is set only afterwards, so OnEnable, which Unity
        // calls before Start, does not reach btnUp and _Layout while they are still null.
        OnClickDetail();
        hasRunOnce = true;
    }

    void LoadContent(string _videoInfoUrl)
    {
        // Being offline only shows a 3-second tip; the request below is still sent.
        if (!ResourceManager.isInternetReachable())
        {
            GUIMessageCenter.GetInstance().PostGUIMessage(new MessagePopNotification(MessageType.POP_NOTIFICATION_TIPS,
                LocalStrings.Instance().Get(51351), 3.0f));
        }
        // Only one detail request is kept; a newer URL cancels the older one before starting.
        if (_jsonDataReq != null)
            _jsonDataReq.Cancel();

        _jsonDataReq = ResourceManager.Instance.LoadString(
            _videoInfoUrl,
            (string text, ResourceManager.HttpResponseCode ret) =>
            {
                if (jsonClassData(text))
                {
                    UpdateContent(_item);
                }
                else
                {
                    Debug.Log("parsing json error!");
                }
            }
        );
    }

    /// <summary>
    /// Returns true only when header.retStatus is "200" and body.movieDetail exists; on false,
    /// _item and recommendVideoList keep their previous contents.
    /// </summary>
    bool jsonClassData(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            Debug.Log("json data is null");
            return false;
        }

        JsonData DataItem = JsonMapper.ToObject(json);

        if (DataItem.Keys.Contains("header") && DataItem["header"].Keys.Contains("retStatus") && DataItem["header"]["retStatus"].ToString() == "200" && DataItem.Keys.Contains("body") && DataItem["body"].Keys.Contains("movieDetail"))
        {
            JsonData data = DataItem["body"]["movieDetail"];
            _item = LitJson.JsonMapper.ToObject<VideoInfo>(data.ToJson());
            // Other is3d values leave both fields as the JSON gave them.
            if ("1" == _item.is3d)
            {
                _item.Video3DType = 1;
                _item.is3d = "1";// 1 means yes
            }
            else if ("2" == _item.is3d)
            {
                _item.Video3DType = 4;// LR
                _item.is3d = "1";// 1 means yes
            }

            // The list is cleared only on a successful parse, then rebuilt in JSON order from
            // movieDetail.recommendmovie.
            JsonData dataRecommend = DataItem["body"]["movieDetail"]["recommendmovie"];
            recommendVideoList.Clear();
            for (int i = 0; i < dataRecommend.Count; ++i)
            {
                RecommendVideoItem item = LitJson.JsonMapper.ToObject<RecommendVideoItem>(
                    data["recommendmovie"][i].ToJson());
                recommendVideoList.Add(item);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Derives the play mode, then fills the layout text, cover, favourite icon and source area
    /// from data.
    /// </summary>
    void UpdateContent(VideoInfo data)
    {
        _item = data;

        // isover takes priority and sets bit 16 over the 3D type: Video3DType 4 gives 16 | 4 = 20;
        // with is3d "1" and isover not "1" the mode is just 4; otherwise 0.
        if (System.String.Equals(_item.isover, "1"))
        {
            nPlayMode = 16 | System.Convert.ToInt32(_item.Video3DType);
        }
        else if (System.String.Equals(_item.is3d, "1"))//1
        {
            nPlayMode = System.Convert.ToInt32(_item.Video3DType);
        }
        else
        {
            nPlayMode = 0;
        }

        if (!string.IsNullOrEmpty(_item.images))
        {
            SetBGImage(_item.images);
        }
        // title, starring and summary are trimmed, so each must be non-null here.
        _Layout.VideoTitle = _item.title.Trim();
        _Layout.MovieTime = _item.movietime;
        _Layout.StarName = _item.starring.Trim();
        _Layout.SummaryContent = _item.summary.Trim();

        SolvodexUISimpleButton btnFav = transform.Find("VideoInfoLayout/FavoriteButton").
            GetComponent<SolvodexUISimpleButton>();
        // Favourite state is re-read from the XML file each time new content arrives.
        if (ScanFavXml("MyFavoriteFile.xml"))
        {
            btnFav.NormalImage = FavouriteIcon[1];
        }
        else
        {
            btnFav.NormalImage = FavouriteIcon[0];
        }

        // A source containing "http" anywhere is treated as a logo URL and loaded as a texture;
        // any other non-empty source is shown as trimmed text.
        if (string.IsNullOrEmpty(_item.source))
        {
            _Layout.SwitchSource(false, false);
        }
        else if (!string.IsNullOrEmpty(_item.source))
        {
            if (_item.source.IndexOf("http") >= 0)
            {
                _Layout.SwitchSource(true, true);
                ResourceManager.Instance.LoadTexture(_item.source, delegate(Texture2D tex)
                {
                    _Layout.SourceLogo = tex;
                }, 3);
            }
            else
            {
                _Layout.SwitchSource(true, false);
                _Layout.SourceText = _item.source.Trim();
            }
        }
        else
        {
            _Layout.SwitchSource(false, false);
            _Layout.SourceText = string.Empty;
        }
        // Rebuilds the detail view after all layout fields have been assigned.
        _Layout.ComposeDetail();
    }

    void SetBGImage(string url)
    {
        ResourceManager.Instance.LoadTexture(
            url,
            delegate(Texture2D tex)
            {
                if (_Layout == null)
                {
                    // 已经被析构了，图片加载很慢
                    return;
                }

                _Layout.ImageCover = tex;
            },
            3
        );
    }

    /// <summary>
    /// commentatorIndex 1 fills the first icon slot, 2 the second; any other value is ignored.
    /// </summary>
    void SetCommentatorIcon(string url, int commentatorIndex)
    {
        ResourceManager.Instance.LoadTexture(
            url,
            delegate(Texture2D tex)
            {
                if (commentatorIndex == 1)
                {
                    _Layout.ImageCommentatorIconI = tex;
                }
                else if (commentatorIndex == 2)
                {
                    _Layout.ImageCommentatorIconII = tex;
                }
            },
            3
        );
    }

    int CurrentCommentatorIndex = -1; // it's indexed from 0
    /// <summary>
    /// Advances one commentator at a time; each page shows indices n and n+1. From the initial -1
    /// the first press shows 0 and 1, and with a count of 4 the index stops at 2 (showing 2 and 3);
    /// a further press is undone.
    /// </summary>
    void OnClickPageDown()
    {
        ++CurrentCommentatorIndex;
        // assure one page at least 2 commentators
        int CommentatorCount = 4;
        if (CurrentCommentatorIndex <= CommentatorCount - 2)
        {
            UpdateCommentator(CurrentCommentatorIndex, 1);
            UpdateCommentator(CurrentCommentatorIndex + 1, 2);
        }
        else
        {
            --CurrentCommentatorIndex;
        }
    }
    /// <summary>
    /// Steps back one commentator; at index 0 the decrement is undone, so the first page stays 0
    /// and 1. From the initial -1 the index goes to -2 and back to -1.
    /// </summary>
    void OnClickPageUp()
    {
        --CurrentCommentatorIndex;
        if (CurrentCommentatorIndex >= 0)
        {
            UpdateCommentator(CurrentCommentatorIndex, 1);
            UpdateCommentator(CurrentCommentatorIndex + 1, 2);
        }
        else
        {
            ++CurrentCommentatorIndex;
        }
    }
    void UpdateCommentator(int index, int commentatorIndex)
    {

    }

    /// <summary>
    /// 收藏按钮点击事件
    /// </summary>
    void OnClickFavorite()
    {
        if (string.IsNullOrEmpty(_item.id))
        {
            return;
        }
        bool bHaveAdded = SaveSettings("MyFavoriteFile.xml");

        SolvodexUISimpleButton btnFav = transform.Find("VideoInfoLayout/FavoriteButton").
            GetComponent<SolvodexUISimpleButton>();

        PopupTips _poptips = transform.Find("VideoInfoLayout/FavoriteButton/CollectionTips").GetComponent<PopupTips>();
        _poptips.gameObject.SetActive(true);
        TipsData data = new TipsData();

        data.showtime = pauseTime;
        data._OnTipsDisappear = () =>
        {
            // The favourite tip fades through PopupTips.fadeout, the download tip through
            // fadeoutDownloadTips below.
            StartCoroutine(_poptips.fadeout(FadeTime));
        };
        if (!bHaveAdded)
        {
            data.title = LocalStrings.Instance().Get(51419);
            btnFav.NormalImage = FavouriteIcon[1];
        }
        else
        {
            data.title = LocalStrings.Instance().Get(51420);
            btnFav.NormalImage = FavouriteIcon[0];
        }
        _poptips.bgTransparency = 1.0f;
        _poptips.titileTransparency = 1.0f;
        _poptips.TipsData = data;
    }

    /// <summary>
    /// Loads the list from the user data folder (or starts empty), drops entries with the current
    /// id, and writes it back. With bFavorite true a match means removal only, giving a toggle;
    /// with bFavorite false the entry is always re-inserted at the front, so the recent list keeps
    /// the last played video first.
    /// </summary>
    bool SaveSettings(string fileName, bool bFavorite = true)
    {
        bool haveAdd = false;

        List<SourceItem> sourceList = null;
        _filePathFavo = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, fileName);
        if (File.Exists(_filePathFavo))
        {
            sourceList = XmlSerializer.LoadFromXml(_filePathFavo,
                typeof(List<SourceItem>)) as List<SourceItem>;
        }
        if (null == sourceList)
        {
            sourceList = new List<SourceItem>();
        }

        for (int i = 0; i < sourceList.Count; ++i)
        {
            SourceItem item = sourceList[i];
            if (_item.id == item.Id)
            {
                haveAdd = true;
                sourceList.RemoveAt(i);
            }
        }

        if (!haveAdd || !bFavorite)
        {
            SourceItem currentItem = new SourceItem();
            currentItem.Id = _item.id;
            currentItem.Name = _item.title;
            // Uses the local copy of the landscape image when one is saved, otherwise the remote
            // URL.
            string szLocalUrl = FileUtils.SaveFileToLocal(_item.landscapeimages);
            if (!string.IsNullOrEmpty(szLocalUrl))
            {
                currentItem.thumbnail = szLocalUrl;
            }
            else
            {
                currentItem.thumbnail = _item.landscapeimages;
            }
            currentItem.Duration = LocalStrings.Instance().Get(2050) + ": " + _item.movietime;
            currentItem.Year = LocalStrings.Instance().Get(652) + ": " + _item.publishdate;
            sourceList.Insert(0, currentItem);
        }
        XmlSerializer.SaveToXml(_filePathFavo, sourceList,
            typeof(List<SourceItem>), string.Empty);

        // The file is written on every call, including when the entry was only removed.
        return haveAdd;
    }

    void OnEnable()
    {
        // OnEnable runs before the first Start; the detail tab reset is deferred until Start has
        // set up buttons.
        if (!hasRunOnce)
        {
            return;
        }
        OnClickDetail();
    }

    protected virtual void OnDisable()
    {
        // Stops a pending detail load so its callback does not update the layout while the window
        // is disabled.
        if (_jsonDataReq != null)
            _jsonDataReq.Cancel();
    }


    /// <summary>
    /// Read-only lookup of the current id in the given list file; a missing or unreadable file
    /// counts as not found.
    /// </summary>
    bool ScanFavXml(string fileName)
    {
        List<SourceItem> sourceList = null;
        _filePathFavo = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, fileName);
        if (File.Exists(_filePathFavo))
        {
            sourceList = XmlSerializer.LoadFromXml(_filePathFavo,
                typeof(List<SourceItem>)) as List<SourceItem>;
        }
        if (null == sourceList)
        {
            sourceList = new List<SourceItem>();
        }

        for (int i = 0; i < sourceList.Count; ++i)
        {
            SourceItem item = sourceList[i];
            if (_item.id == item.Id)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Detail tab: hides the comment paging buttons and the NoComment overlay.
    /// </summary>
    void OnClickDetail()
    {
        MarkHighlight(0);
        btnUp.gameObject.SetActive(false);
        btnDown.gameObject.SetActive(false);
        _Layout.ComposeDetail();
        if (CommentMask != null)
        {
            CommentMask.SetActive(false);
        }
    }
    /// <summary>
    /// Comment tab: shows the paging buttons and the NoComment overlay.
    /// </summary>
    void OnClickComment()
    {
        MarkHighlight(1);
        btnUp.gameObject.SetActive(true);
        btnDown.gameObject.SetActive(true);
        _Layout.ComposeComment();
        if (CommentMask != null)
        {
            CommentMask.SetActive(true);
        }
    }

    /// <summary>
    /// Only 0 (detail) and 1 (comment) are meant as index; the chosen button takes its highlight
    /// image and destination text colour, the other is restored from the backups.
    /// </summary>
    void MarkHighlight(int index)
    {
        string highlightNode = string.Empty;
        string othernodes = string.Empty;

        if (index == 0)
        {
            highlightNode = "DetailButton";
            othernodes = "CommentButton";
        }
        else if (index == 1)
        {
            highlightNode = "CommentButton";
            othernodes = "DetailButton";
        }

        SolvodexUISimpleButton sourceBtn = transform.Find("VideoInfoLayout"
            ).Find(highlightNode).GetComponent<SolvodexUISimpleButton>();
        Texture highlightPic = sourceBtn.HighlightImage;

        sourceBtn.NormalImage = highlightPic;
        // highlightNode色泽
        sourceBtn.OriginTextColor = sourceBtn.DestTextColor;
        sourceBtn.LabelFontColor = sourceBtn.DestTextColor;

        sourceBtn = transform.Find("VideoInfoLayout"
            ).Find(othernodes).GetComponent<SolvodexUISimpleButton>();
        sourceBtn.NormalImage = normalPicBackUp[index];
        // othernodes色泽
        sourceBtn.OriginTextColor = OriColorBackUp[index];
        sourceBtn.LabelFontColor = OriColorBackUp[index];
    }

    void OnClickPlay()
    {
        if (IsHandlingPlayMovie)
        {
            return;
        }

        // The stream request reuses the query part of videoInfoUrl, so a URL without "?" cannot be
        // played.
        if (string.IsNullOrEmpty(_item.id) || string.IsNullOrEmpty(videoInfoUrl) || videoInfoUrl.IndexOf("?") < 0)
        {
            return;
        }

        IsHandlingPlayMovie = true;

        // Recording the recent entry happens before the stream URL is known, so it is written even
        // if playback later fails.
        SaveSettings("MyRecentFile.xml", false);

        // Keeps the "?" itself: for a URL ending "getMovieInfo?id=42" this yields "?id=42",
        // appended to the getMovieUrl endpoint.
        string MovieInfoPara = videoInfoUrl.Substring(videoInfoUrl.IndexOf("?"));
        string mpcReq = "http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.vrvideo.example/system/getMovieUrl" + MovieInfoPara;


        ResourceManager.Instance.LoadString(
            mpcReq,
            delegate(string text, ResourceManager.HttpResponseCode ret)
            {
                // GetVideoPlayUrl is given _item, whose szHDSource and szSDSource are then read
                // here; HD is preferred only to check that some URL exists, both are passed to the
                // cinema loader.
                if (JsonDataParser.GetVideoPlayUrl(text, _item) == true)
                {
                    string szVideoUrl = _item.szHDSource;
                    if (string.IsNullOrEmpty(szVideoUrl))
                    {
                        szVideoUrl = _item.szSDSource;
                    }
                    if (!string.IsNullOrEmpty(szVideoUrl))
                    {
                        DontDestroyVideoSource();
                        if (
                            SceneLoader.Instance.LoadMovieCinema(_item.szSDSource, _item.szHDSource, _item.title, gameObject, nPlayMode,
                                                 delegate()
                                                 {
                                                     // Runs when the cinema ends, letting this popup
                                                     // close again.
                                                     playingMovie = false;
                                                 })
                            == false)
                        {
                            playingMovie = false;
                        }
                        else
                        {
                            playingMovie = true;
                        }
                    }
                    else
                        Debug.Log("empty video url, can't start play it");
                }
                else
                {
                    Debug.Log("parsing json error!");
                }
                // Cleared on both success and failure, but only once this callback runs.
                IsHandlingPlayMovie = false;
            }
        );
    }

    void DontDestroyVideoSource()
    {
        // 播放器使用的资源，播放时需要进行标记，防止被清理掉
        GameObject goListControl = GameObject.Find("Video");
        // An active "Video" object marks the list view (list and rank caches are kept); otherwise
        // the home scroll cache is kept.
        if (null != goListControl && goListControl.activeInHierarchy)
        {
            // 影片列表的图片资源
            if (null != VidAppListScroll._instance)
            {
                VidAppListScroll._instance.DontClearCache();
            }

            // 排行榜图片
            if (null != RanklistControl._intance)
            {
                RanklistControl._intance.DontClearCache();
            }
        }
        else // 主页
        {
            if (null != FHScrollControl.instance)
            {
                FHScrollControl.instance.DontClearCache();
            }
        }
    }

    /// <summary>
    /// Hides the detail layout and shows recommendations: in the Main scene as a modal popup that
    /// reloads StartContentUrl when closed, in the Cinema scene as the local child window with a
    /// back-key handler.
    /// </summary>
    void OnClickRecommend()
    {
        SolvodexUISimpleButton remomButton = transform.Find("VideoInfoLayout/RecommendMovie").GetComponent<SolvodexUISimpleButton>();
        remomButton.LabelFontColor = remomButton.OriginTextColor;
        videoInfo.SetActive(false);
        if (_recommendWindow == null)
        {
            if (SceneLoader.Instance.State == SceneLoader.SceneState.Main)
            {
                _recommendWindow = LauncherApp.Instance.OpenModalPopup(RecommendWindowPrefab, false, delegate()
                {
                    RefreshInfoWindow(StartContentUrl);
                });
            }
            else if (SceneLoader.Instance.State == SceneLoader.SceneState.Cinema)
            {
                VideoRecommendWindow_Cinema.RecommendInfoOn = true;
                _recommendWindow = _LocalRecommendInfo;
                _recommendWindow.SetActive(true);
                InputMessageCenter.Instance.PostBackKeyHandler(InputHandlerType.Both, () =>
                {
                    // Returning false when the window is not showing lets the back key reach other
                    // handlers.
                    if (_recommendWindow == null || !_recommendWindow.activeSelf)
                    {
                        return false;
                    }
                    _recommendWindow.SetActive(false);
                    _recommendWindow = null;
                    VideoRecommendWindow_Cinema.RecommendInfoOn = false;
                    RefreshInfoWindow(StartContentUrl);
                    return true;
                });
            }
        }

        _recommendWindow.GetComponentInChildren<VideoRecommendWindow>().videoInfoWindow = this;
        if (string.IsNullOrEmpty(StartContentUrl))
        {
            StartContentUrl = videoInfoUrl;
        }
        // The setter fills the posters at once from the list, so clearing it on the next line
        // leaves the posters as they are.
        _recommendWindow.GetComponentInChildren<VideoRecommendWindow>().recommendVideoList = recommendVideoList;
        recommendVideoList.Clear();
    }


    /// <summary>
    /// Closes the window in whichever form OnClickRecommend opened it, then pops the top entry from
    /// InputMessageCenter.
    /// </summary>
    public void CloseCurrentRecommendWindow()
    {
        if (_recommendWindow != null)
        {
            if (SceneLoader.Instance.State == SceneLoader.SceneState.Main)
            {
                LauncherApp.Instance.ClosePopup(_recommendWindow);
            }
            else if (_LocalRecommendInfo != null)
            {
                _LocalRecommendInfo.SetActive(false);
            }
            _recommendWindow = null;
            VideoRecommendWindow_Cinema.RecommendInfoOn = false;
            InputMessageCenter.Instance.PopMessage();
        }
    }

    /// <summary>
    /// Assigning videoInfoUrl through its setter starts a reload for the given URL.
    /// </summary>
    public void RefreshInfoWindow(string _videoInfoUrl)
    {
        videoInfo.SetActive(true);
        OnClickDetail();
        videoInfoUrl = _videoInfoUrl;

        recommendVideoList.Clear();
    }

    void OnClickDownload()
    {
        if (string.IsNullOrEmpty(_item.id))
        {
            return;
        }

        // Live videos cannot be downloaded; only a tip is shown.
        if (_item.islive == 1)
        {
            ShowDownloadTips(LocalStrings.Instance().Get(51431));
            return;
        }
        
        M3U8FileInfo itemDownloadInfo = new M3U8FileInfo();
        itemDownloadInfo.id = _item.id;
        itemDownloadInfo.name = _item.title;
        itemDownloadInfo.totalnum = 0;
        itemDownloadInfo.downloadnum = 0;

        itemDownloadInfo.duration = LocalStrings.Instance().Get(2050) + ": " + _item.movietime;
        itemDownloadInfo.year = LocalStrings.Instance().Get(652) + ": " + _item.publishdate;
        itemDownloadInfo.mode = nPlayMode;
        // 本地缓存海报
        itemDownloadInfo.image = FileUtils.SaveFileToLocal(_item.landscapeimages);
        // Only a null result falls back to the remote URL here.
        if (itemDownloadInfo.image == null)
        {
            itemDownloadInfo.image = _item.landscapeimages;
        }

        string tips = string.Empty;
        M3U8DownloadManager.M3U8FileState state =
            M3U8DownloadManager.Instance().GetM3U8FileState(_item.id);

        // An Error state shows its tip and then queues the download; Downloading and Downloaded
        // only show their tip, and any other state shows an empty tip.
        if (state == M3U8DownloadManager.M3U8FileState.Error)
        {
            tips = LocalStrings.Instance().Get(51364);
        }
        else if (state == M3U8DownloadManager.M3U8FileState.Downloading)
        {
            tips = LocalStrings.Instance().Get(51367);
        }
        else if (state == M3U8DownloadManager.M3U8FileState.Downloaded)
        {
            tips = LocalStrings.Instance().Get(51365);
        }
        ShowDownloadTips(tips);

        if (state == M3U8DownloadManager.M3U8FileState.Error)
        {
            M3U8DownloadManager.Instance().AddDownLoadList(itemDownloadInfo);
        }

    }

    public void OnPopupBeforeClose(PopupManager.OnBeforeCloseOption opt)
    {
        // Keeps this popup open while the cinema scene started from it is playing.
        opt.dontClose = playingMovie;
    }

    private void ShowDownloadTips(string strTitle)
    {
        PopupTips _poptips = transform.Find("VideoInfoLayout/DownloadButton/CollectionTips").GetComponent<PopupTips>();
        _poptips.gameObject.SetActive(true);
        TipsData data = new TipsData();

        data.showtime = pauseTime;
        data._OnTipsDisappear = () =>
        {
            StartCoroutine(fadeoutDownloadTips(FadeTime));
        };
        data.title = strTitle;
        _poptips.bgTransparency = 1.0f;
        _poptips.titileTransparency = 1.0f;
        _poptips.TipsData = data;
    }

    /// <summary>
    /// Fades the download tip linearly from 1 to 0: with durationTime 0.5, at time 0.25 both
    /// transparencies are 0.5. Afterwards they are reset to 1 before the tip is hidden, so the next
    /// showing starts opaque. With durationTime 0 the float division gives infinity, which is
    /// clamped to 1.
    /// </summary>
    IEnumerator fadeoutDownloadTips(float durationTime)
    {
        float time = 0.0f;

        PopupTips _poptips = transform.Find("VideoInfoLayout/DownloadButton/CollectionTips").GetComponent<PopupTips>();
        while (time <= durationTime)
        {
            time += Time.deltaTime;

            float t = Mathf.Clamp(time / durationTime, 0f, 1f);
            _poptips.bgTransparency = 1.0f - t;
            _poptips.titileTransparency = 1.0f - t;
            _poptips.MarkContentDirty();

            yield return null;
        }
        _poptips.bgTransparency = 1.0f;
        _poptips.titileTransparency = 1.0f;
        _poptips.gameObject.SetActive(false);
    }
}
