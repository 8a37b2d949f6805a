/*
 * Shows the cinema scene's recommended movies. It fetches a JSON list over HTTP, turns it into
 * RecommendVideoItem objects and stores them in the inherited recommendVideoList. Clicking a
 * poster opens the child video info window with the item's content URL, sets the static flags and
 * registers a back-key handler that closes the window. Hovering lights a poster to full white, and
 * leaving restores the tint from the ambient light level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using solvodex;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VideoRecommendWindow_Cinema : VideoRecommendWindow
{
    public static bool VideoInfoOn;
    public static bool RecommendInfoOn = false;
    public static bool PopYesNoInfoOn;

    /// <summary>
    /// Searched anew on every access, so posters added or removed later are still found.
    /// </summary>
    protected override Poster[] Posters
    {
        get { return transform.GetComponentsInChildren<Poster>(); }
    }

    /// <summary>
    /// Holds the pending request so that a new load can cancel the previous one.
    /// </summary>
    private ResourceManager.StringRequest _cinemaRecommandReq;
    private static VideoRecommendWindow_Cinema _instance;

    public static VideoRecommendWindow_Cinema Instance
    {
        get
        {
            // Scans the scene once and caches the result until that object is destroyed.
            if (_instance == null)
                _instance = FindObjectOfType<VideoRecommendWindow_Cinema>();
            return _instance;
        }
    }

    protected override void Start()
    {
        base.Start();
        SolvodexUIUtils.SetParticularZTestMode(gameObject, GUIZTestMode.LEqual);
        // Needs a child named VideoInfoWindow; without one, Find returns null and GetComponent
        // throws.
        videoInfoWindow = transform.Find("VideoInfoWindow").GetComponent<VideoInfoWindow>();
        LoadRecommendContent();
    }

    public void LoadRecommendContent()
    {
        // Each load fills a fresh list, and recommendVideoList is replaced only when parsing
        // succeeds.
        var _temRecommendVideoList = new List<RecommendVideoItem>();
        if (_cinemaRecommandReq != null)
        {
            _cinemaRecommandReq.Cancel();
        }

        _cinemaRecommandReq = ResourceManager.Instance.LoadString(
            "http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.vrstudio.example/rom/getPlayRecommend",
            delegate(string text, ResourceManager.HttpResponseCode ret)
            {
                // The response code is ignored; only the parse result decides.
                if (parseResultJsonData(text, _temRecommendVideoList))
                {
                    recommendVideoList = _temRecommendVideoList;
                }
                else
                {
                    Debug.Log("parsing json error!");
                }
            });
    }

    private bool parseResultJsonData(string json, List<RecommendVideoItem> _temRecommendVideoList)
    {
        if (string.IsNullOrEmpty(json))
        {
            Debug.Log("json in cinema recommend is null");
            return false;
        }

        var _ret = JsonMapper.ToObject(json);
        // Items are read only when header.retStatus is the string "200" and body.movie exists.
        // Otherwise the list stays empty, but true is still returned.
        if (_ret.Keys.Contains("header") && _ret["header"].Keys.Contains("retStatus") &&
            _ret["header"]["retStatus"].ToString() == "200" &&
            _ret.Keys.Contains("body") && _ret["body"].Keys.Contains("movie"))
        {
            var moviesJson = _ret["body"]["movie"];
            for (int i = 0; i != moviesJson.Count; i++)
            {
                // Each element is turned back into JSON text and then mapped to the typed item.
                var item = JsonMapper.ToObject<RecommendVideoItem>((_ret["body"]["movie"][i]).ToJson());
                _temRecommendVideoList.Add(item);
            }
        }

        return true;
    }

    protected override void OnPosterClick(PosterData data)
    {
        base.OnPosterClick(data);
        // Any PosterData that is not a HomeItemData throws InvalidCastException here.
        var item = (HomeItemData) data;


        videoInfoWindow.gameObject.SetActive(true);
        videoInfoWindow.videoInfoUrl = item.ContentUrl;
        RecommendInfoOn = false;
        VideoInfoOn = true;
        MonoBehaviourSingleton<InputMessageCenter>.Instance.PostBackKeyHandler(InputHandlerType.Both,
            MonoBehaviourSingleton<VideoUIManager>.Instance.TryCloseVideoInfo);
    }

    protected override void OnPosterEnter(Poster _poster)
    {
        base.OnPosterEnter(_poster);
        _poster.color = new Color(1f, 1f, 1f);
        MonoBehaviourSingleton<CursorManager>.Instance.ShowCursor();
    }

    protected override void OnPosterExit(Poster _poster)
    {
        base.OnPosterExit(_poster);
        // For example, a brightness of 0.4 gives the grey (0.4, 0.4, 0.4), matching what
        // SetRecommendBtnsColor applies.
        var brightness = MonoBehaviourSingleton<CinemaAmbientLightManager>.Instance.CurrentBrightness;
        _poster.color = new Color(brightness, brightness, brightness);
        MonoBehaviourSingleton<CursorManager>.Instance.RestoreCursor();
    }

    public void SetRecommendBtnsColor(float value)
    {
        // Uses the same search as Posters and gives every child poster one grey level.
        var posters = GetComponentsInChildren<Poster>();
        foreach (var poster in posters)
        {
            poster.color = new Color(value, value, value);
        }
    }
}
