/*
 * Fetches recommendations for the window's type from a remote service and fills the posters and
 * cover images from the reply. Update sends a request while the first-run flag is raised;
 * ParseRecommend turns the reply into VideoData and AppData items, starts a texture load for each
 * item with an effect image, and passes the list to UpdateContent. The shared _index counter
 * decides which cover each texture lands on.
 */
using System.Collections.Generic;
using UnityEngine;
using solvodex;
using MiniJSON;
using UnityEngine.UI;
using UnityEngine.Networking;
public class RecommendList : PosterWindow {
	/// <summary>
	/// Handle of the last request sent; kept so SendHttpRequest can cancel it before issuing
	/// another.
	/// </summary>
	ResourceManager.StringRequest _recommendReq = null;
	/// <summary>
	/// Per instance, so each RecommendList sends its own request: being disabled or seeing Wi-Fi
	/// reconnect makes its next Update send a request.
	/// </summary>
	bool _bFirstRun = true;
    /// <summary>
    /// Cover images gathered once at Start, in hierarchy order; a texture for slot n is written
    /// into the nth one found.
    /// </summary>
    SolvodexUIRawImage[] _covers;
    int _index;

    /// <summary>
    /// The popup currently open, or null; while it is set OnPosterClick ignores clicks, and the
    /// close delegate handed to LauncherApp clears it.
    /// </summary>
    GameObject _popWindow = null;
    public GameObject ObjVideoWindow;
    public GameObject ObjAppWindow;
    
    protected override void Start()
    {
        base.Start();

        _covers = GetComponentsInChildren<SolvodexUIRawImage>();
    }

    /// <summary>
    /// Fills posters by position, poster i taking list[i] and the shared click handler. The loop
    /// runs over the poster count, so the list must hold at least as many items as there are
    /// posters: with three posters and five items, items 3 and 4 are not shown.
    /// </summary>
    void UpdateContent(List<PosterData> list)
	{

        for (int i = 0, max = GetPosterArray().Length; i < max; ++i)
        {
            PosterByIndex(i).PosterData = list[i];
            PosterByIndex(i).OnClick = OnPosterClick;

        }
	}

	protected virtual void OnEnable()
	{
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.WIFI_STATUS_CALLBACK, WifiStateChange);
        // Cover slots are given out in request order starting here, so this is reset
        // before each new fetch fills them.
        _index = 0;
	}

    void Update()
    {
        base.Update();

        if(_bFirstRun)
        {
            SendHttpRequest();
            _bFirstRun = false;
        }
    }

	protected virtual void OnDisable()
	{
		GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.WIFI_STATUS_CALLBACK, WifiStateChange);
		_bFirstRun = true;
	}

    /// <summary>
    /// AppData opens the app info popup with AppUrl and VideoData opens the video info popup with
    /// VideoUrl; any other PosterData type does nothing and leaves _popWindow null.
    /// </summary>
    protected void OnPosterClick(PosterData data)
    {
        if (_popWindow != null)
            return;

        if (data is AppData)
        {
            _popWindow = GetComponentInParent<LauncherApp>().OpenPopupAppInfo(ObjAppWindow,(data as AppData).AppUrl, delegate()
            {
                _popWindow = null;
            });
            Debug.Log("app : " + (data as AppData).AppUrl);
        }
        else if (data is VideoData)
        {
            _popWindow = GetComponentInParent<LauncherApp>().OpenPopupVideoInfo(ObjVideoWindow, (data as VideoData).VideoUrl, delegate()
            {
                _popWindow = null;
            });
            Debug.Log("video : " + (data as VideoData).VideoUrl);
        }
    }
    /// <summary>
    /// The cast assumes every WIFI_STATUS_CALLBACK message is a MessageWifiStatus; states other
    /// than 1 leave the posters as they are.
    /// </summary>
    public void WifiStateChange(MessageBase message)
	{
		MessageWifiStatus msg = (MessageWifiStatus)message;
		if( msg.state == 1 )
		{
			_bFirstRun = true;
			_index = 0;
		}
	}

	/// <summary>
	/// Cancels the previous request first, so a WinType outside the three handled cases leaves none
	/// in flight. Every callback ignores the response code and passes the body to ParseRecommend.
	/// </summary>
	void SendHttpRequest()
	{
		if( _recommendReq != null )
		{
			_recommendReq.Cancel();
		}

        string url = "http://" + SolvodexSysCfg.Instance().GetUrlPrefix();
        switch (WinType)
        {
            case WindowType.WINDOW_TYPE_3DVIDEO:
                url += "m.api.vrportal.example/rom/getMovieRecommend";
                _recommendReq = ResourceManager.Instance.LoadString(url,
                                    delegate (string str, ResourceManager.HttpResponseCode ret)
                                    {
                                        ParseRecommend(str);
                                    }
                               );
                break;
            case WindowType.WINDOW_TYPE_360VIDEO:
                url += "m.api.vrportal.example/rom/getAllMovieRecommend";
                _recommendReq = ResourceManager.Instance.LoadString(url,
                                    delegate (string str, ResourceManager.HttpResponseCode ret)
                                    {
                                        ParseRecommend(str);
                                    }
                               );
                break;
            case WindowType.WINDOW_TYPE_APP:
                url += "m.api.vrportal.example/rom/getAppRecommend";
                _recommendReq = ResourceManager.Instance.LoadString(url,
                                    delegate (string str, ResourceManager.HttpResponseCode ret)
                                    {
                                        ParseRecommend(str);
                                    }
                               );
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Expects a JSON object with an optional header, whose retStatus must be 200 if present, and a
    /// body with optional movie and app arrays. Movies come first: 2 movies and 3 apps give posters
    /// 0-1 videos and posters 2-4 apps.
    /// </summary>
    void ParseRecommend(string jsonData)
	{
		if( string.IsNullOrEmpty( jsonData ) )
		{
			Debug.Log( "json data is null" );
			return;
		}


		List<PosterData> list = new List<PosterData>();

		Dictionary<string, object> dict = Json.Deserialize(jsonData) as Dictionary<string, object>;
		if( dict.ContainsKey( "header" ) )
		{
			Dictionary<string, object> headerInfo = dict["header"] as Dictionary<string, object> ;
			if( headerInfo.ContainsKey( "retStatus" ) )
			{
				// Compared as text, so both a JSON number 200 and the string "200" pass; any other
				// status drops the reply without touching the posters.
				if( headerInfo["retStatus"].ToString() != "200" )
				{
					return;
				}
			}
		}
			
		if( dict.ContainsKey( "body" ) )
		{
			Dictionary<string, object> bodyInfo = dict["body"] as Dictionary<string, object> ;
			if( bodyInfo.ContainsKey( "movie" ) )
			{
				List<object> movieInfo = bodyInfo["movie"] as List<object>;

				for( int i = 0; i < movieInfo.Count; ++i )
				{
					// A missing id, url or images key leaves that field at its default instead of
					// skipping the entry, so every array entry becomes a poster.
					VideoData data = new VideoData();
					Dictionary<string, object> videoInfo = movieInfo[i] as Dictionary<string, object> ;
					if( videoInfo.ContainsKey( "id" ) )
					{
						data.VideoId = videoInfo["id"].ToString();
					}

                    if (videoInfo.ContainsKey("url"))
                    {
                        data.VideoUrl = videoInfo["url"].ToString();
                    }

					if( videoInfo.ContainsKey( "images" ) )
					{
						data.ImageUrl = videoInfo["images"].ToString();
					}

                    // Each effect_image fetch is given the next cover slot when requested, so
                    // covers line up with items whatever order the textures load in.
                    if (videoInfo.ContainsKey("effect_image"))
                    {
                        // Copying into a local declared inside the loop gives each callback its
                        // own slot; capturing _index itself would make every late callback read
                        // the final count.
                        int slot = _index++;
                        ResourceManager.Instance.LoadTexture(videoInfo["effect_image"].ToString(),
                                        new ResourceManager.OnTextureLoadedDelegate(delegate (Texture2D tex) { _covers[slot].RawImage = tex; })
                                        );
                    }
					list.Add (data);
				}
			}

            if (bodyInfo.ContainsKey("app"))
            {
                List<object> appInfo = bodyInfo["app"] as List<object>;
                for (int i = 0; i < appInfo.Count; ++i)
                {
                    AppData data = new AppData();
                    Dictionary<string, object> dictData = appInfo[i] as Dictionary<string, object> ;
                    if (dictData.ContainsKey("id"))
                    {
                        data.AppId = dictData["id"].ToString();
                    }

                    if (dictData.ContainsKey("url"))
                    {
                        data.AppUrl = dictData["url"].ToString();
                    }

                    if (dictData.ContainsKey("images"))
                    {
                        data.ImageUrl = dictData["images"].ToString();
                    }

                    if (dictData.ContainsKey("effect_image"))
                    {
                        int slot = _index++;
                        ResourceManager.Instance.LoadTexture(dictData["effect_image"].ToString(),
                                        new ResourceManager.OnTextureLoadedDelegate(delegate (Texture2D tex) { _covers[slot].RawImage = tex; })
                                        );
                    }
                    list.Add(data);
                }
            }
		}

		UpdateContent(list);
    }
}
