/*
 * Base for windows that show recommended videos as posters: assigning recommendVideoList fills the
 * posters at once, and subclasses supply the Poster array and react to click, enter and exit.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using solvodex;

public abstract class VideoRecommendWindow : MonoBehaviour
{
    public VideoInfoWindow videoInfoWindow { get; set; }
    /// <summary>
    /// Write-only; each assignment reads the list at once and copies its data into the posters.
    /// </summary>
    public List<RecommendVideoItem> recommendVideoList { set { UpdatePostersData(value); } }

    protected abstract Poster[] Posters { get; }

    protected virtual void Start()
    {

    }

    protected virtual void Update()
    {

    }

    void UpdatePostersData(List<RecommendVideoItem> itemsList)
    {
        // Item i fills poster i. Entries beyond the number of Posters are not shown.
        for (int i = 0; i < itemsList.Count && i < Posters.Length; ++i)
        {
            RecommendVideoItem item = itemsList[i];
            Poster temPoster = Posters[i];

            HomeItemData itemData = new HomeItemData();
            itemData.ImageText = item.title;
            itemData.ImageUrl = item.images;
            // Each poster points at the getMovieInfo endpoint for its item's id.
            itemData.ContentUrl = "http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.vrvideo.example/rom/getMovieInfo" +
                "?id=" + item.id;
            temPoster.PosterData = itemData;
            temPoster.OnClick = OnPosterClick;
            // temPoster is declared inside the loop, so each delegate captures its own poster.
            temPoster.OnEnter = delegate()
            {
                OnPosterEnter(temPoster);
            };
            temPoster.OnExit = delegate()
            {
                OnPosterExit(temPoster);
            };
        }
    }

    protected virtual void OnPosterClick(PosterData data)
    {

    }

    protected virtual void OnPosterEnter(Poster _poster)
    {

    }

    protected virtual void OnPosterExit(Poster _poster)
    {

    }
}
