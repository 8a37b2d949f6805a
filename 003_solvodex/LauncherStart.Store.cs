// The launcher's start, store part: the Video page's category list (VidAppListScroll with its tag bar ClassScrollList
// and PageTurn) and its recommendation strip (RecommendList), the Search page (SearchManager, its keyboard and
// SearchResultListController), and the templates their fields hold: the poster rows, the tag, the video and app
// detail popups (VideoInfoWindow, AppInfoWindow), the recommendation popup (VideoRecommendWindow_Info) and the
// favourites and history window (FHScrollControl).
using System;
using System.IO;
using System.Reflection;
using EnhancedUI.EnhancedScroller;
using solvodex;
using UnityEngine;

public static partial class LauncherStart
{
    static partial void BuildStore(GameObject[] scene)
    {
        GameObject menu = scene[2];
        GameObject templates = scene[3];
        Font font = Resources.Load("font/SourceHanSansCN-Regular") as Font;

        // The installer's part: the launcher's user data folder (ResourceManager.USER_DATA_FOLD), which holds the
        // favourites and history files, exists before the launcher runs.
        string applicationData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
        Directory.CreateDirectory(Path.Combine(applicationData, "SolvodexPlayer", "userdata"));

        GameObject videoInfo = StoreVideoInfoWindow(templates, font);
        GameObject appInfo = StoreAppInfoWindow(templates, font);
        StoreFavoriteHistoryWindow(templates, videoInfo, font);

        // The Video page: the list of a category with its tags, paged by PageTurn, and the recommendations above it.
        GameObject video = menu.transform.Find("Video").gameObject;
        GameObject listWindow = Panel(video, "ListWindow", 1600, 900);
        EnhancedScroller listScroller = StoreScroller(listWindow, 1400, 698, EnhancedScroller.ScrollDirectionEnum.Vertical);
        PageTurnPanel(listWindow, 140);
        GameObject classList = Panel(listWindow, "ClassScrollList", 1400, 60);
        EnhancedScroller tagScroller = StoreScroller(classList, 1245, 60, EnhancedScroller.ScrollDirectionEnum.Horizontal);
        PageTurnPanel(classList, 140);
        ClassScrollList tags = classList.AddComponent<ClassScrollList>();
        tags.myScroller = tagScroller;
        tags.cellview = StoreSlate<Tag>(templates, "Tag", 82, 60, font);
        VidAppListScroll list = listWindow.AddComponent<VidAppListScroll>();
        list.myScroller = listScroller;
        list._verPostsPrefab = StorePosterRow(templates, "VerticalPostsX4", 4, 350, 349, font);
        list.ObjVideoWindow = videoInfo;
        list.ObjAppWindow = appInfo;

        GameObject strip = Panel(video, "RecommandList", 1600, 400);
        for (int i = 1; i <= 3; i++)
        {
            Poster poster = StoreSlate<Poster>(strip, "Poster#" + i, 520, 380, font);
            Panel(poster.gameObject, "Effect", 520, 380).AddComponent<SolvodexUIRawImage>();
        }
        RecommendList recommendations = strip.AddComponent<RecommendList>();
        recommendations.ObjVideoWindow = videoInfo;
        recommendations.ObjAppWindow = appInfo;

        // The Search page: the entry page with the keyboard, and the result page. The keyboard sits beside the entry
        // page, because SearchManager wakes it before it shows that page, and it closes once the keyword is entered.
        // The result page starts shown: on the first entry SearchManager finds its bar's button and text among the
        // shown objects, then hides it.
        GameObject search = menu.transform.Find("Search").gameObject;
        Panel(search, "SearchPage", 1920, 1080).SetActive(false);
        GameObject resultPage = Panel(search, "ResultPage", 1920, 1080);
        GameObject bar = Panel(resultPage, "ResultInformationBar", 1200, 60);
        StoreSlate<SolvodexUISimpleButton>(bar, "Return", 120, 60, font);
        StoreSlate<SolvodexUIText>(bar, "Text", 1000, 60, font);
        GameObject resultList = Panel(resultPage, "ResultList", 1200, 720);
        EnhancedScroller resultScroller = StoreScroller(resultList, 1200, 648, EnhancedScroller.ScrollDirectionEnum.Vertical);
        PageTurnPanel(resultList, 140);
        SearchResultListController results = resultList.AddComponent<SearchResultListController>();
        results.myScroller = resultScroller;
        results.ResultItemPerRow = StorePosterRow(templates, "VerticalPostsX3", 3, 400, 216, font);
        results.videoInfoWindow = videoInfo;
        BuildOnScreenKeyboard(search, templates, font).AutoClose = true;
        SearchManager searchManager = search.AddComponent<SearchManager>();

        GameObject entry = listWindow.transform.Find("SearchEntry").gameObject;
        GiveFont(entry.AddComponent<SolvodexUISimpleButton>(), font, 24);
        entry.AddComponent<SearchEntry>().searchManager = searchManager;
    }

    // A slate of the project's UI with the font its prefab's text layers would hold.
    private static T StoreSlate<T>(GameObject parent, string path, float width, float height, Font font) where T : SolvodexUISlate
    {
        return GiveFont(Panel(parent, path, width, height).AddComponent<T>(), font, 24);
    }

    private static EnhancedScroller StoreScroller(GameObject parent, float width, float height, EnhancedScroller.ScrollDirectionEnum direction)
    {
        EnhancedScroller scroller = Panel(parent, "Scroller", width, height).AddComponent<EnhancedScroller>();
        scroller.scrollDirection = direction;
        return scroller;
    }

    // A row of posters named Poster#1 and on, as VerticalPostsCollection fills them.
    private static VerticalPostsCollection StorePosterRow(GameObject templates, string name, int count, float posterWidth, float height, Font font)
    {
        GameObject row = Panel(templates, name, count * posterWidth, height);
        for (int i = 1; i <= count; i++)
        {
            StoreSlate<Poster>(row, "Poster#" + i, posterWidth - 10, height - 10, font);
        }
        return row.AddComponent<VerticalPostsCollection>();
    }

    private static GameObject StoreVideoInfoWindow(GameObject templates, Font font)
    {
        GameObject recommend = Panel(templates, "VideoRecommendWindow", 1200, 700);
        StoreSlate<SolvodexUISimpleButton>(recommend, "Return", 120, 60, font);
        GameObject recommendLayout = Panel(recommend, "VideoRecommendLayout", 1200, 600);
        for (int i = 1; i <= 4; i++)
        {
            StoreSlate<Poster>(recommendLayout, "Poster#" + i, 280, 400, font);
        }
        recommend.AddComponent<VideoRecommendWindow_Info>();

        GameObject window = Panel(templates, "VideoInfoWindow", 1200, 700);
        GameObject layout = Panel(window, "VideoInfoLayout", 1200, 700);
        foreach (string name in new string[] { "FavoriteButton", "DownloadButton", "DetailButton", "CommentButton", "PageUp", "PageDown", "PlayButton", "RecommendMovie" })
        {
            StoreSlate<SolvodexUISimpleButton>(layout, name, 160, 60, font);
        }
        StoreSlate<PopupTips>(layout, "FavoriteButton/CollectionTips", 300, 60, font).gameObject.SetActive(false);
        StoreSlate<PopupTips>(layout, "DownloadButton/CollectionTips", 300, 60, font).gameObject.SetActive(false);
        Panel(layout, "NoComment", 700, 400);
        GiveFont(layout.AddComponent<VideoInfoLayout>(), font, 24);
        VideoInfoWindow info = window.AddComponent<VideoInfoWindow>();
        info.RecommendWindowPrefab = recommend;
        info.pauseTime = 2000;
        info.FadeTime = 0.5f;
        return window;
    }

    private static GameObject StoreAppInfoWindow(GameObject templates, Font font)
    {
        GameObject window = Panel(templates, "AppInfoWindow", 1200, 700);
        GameObject layout = Panel(window, "AppInfoLayout", 1200, 700);
        foreach (string name in new string[] { "DetailButton", "CommentButton", "DownloadButton", "DownloadingButton", "LoadingButton", "InstallButton", "PlayButton", "PageUp", "PageDown" })
        {
            StoreSlate<SolvodexUISimpleButton>(layout, name, 160, 60, font);
        }
        StoreSlate<SolvodexUISimpleButton>(Panel(layout, "NoComment", 700, 400), "Loading", 300, 200, font);
        StoreSlate<PopupTips>(layout, "CollectionTips", 300, 60, font).gameObject.SetActive(false);
        GiveFont(layout.AddComponent<AppInfoLayout>(), font, 24);
        AppInfoWindow info = window.AddComponent<AppInfoWindow>();
        info.NoCommentPic = new Texture2D(2, 2);
        info.FadeTime = 0.5f;
        return window;
    }

    // One window for both lists: the settings' favourites and history entries open it with their type.
    private static void StoreFavoriteHistoryWindow(GameObject templates, GameObject videoInfo, Font font)
    {
        GameObject row = Panel(templates, "FavoriteHistorysX3", 1200, 223);
        for (int i = 1; i <= 3; i++)
        {
            StoreSlate<FavoriteHistoryItem>(row, "Item#" + i, 390, 213, font);
        }
        GameObject window = Panel(templates, "FavoriteHistoryWindow", 1200, 600);
        EnhancedScroller scroller = StoreScroller(window, 1200, 446, EnhancedScroller.ScrollDirectionEnum.Vertical);
        PageTurnPanel(window, 140);
        StoreSlate<SolvodexUISimpleButton>(window, "EditButton", 120, 60, font);
        StoreSlate<SolvodexUISimpleButton>(window, "NoEditButton", 120, 60, font);
        Panel(window, "nodata", 400, 300).AddComponent<SolvodexUIRawImage>();
        FHScrollControl control = window.AddComponent<FHScrollControl>();
        control.myScroller = scroller;
        control.cellviewPrefab = row.AddComponent<FavoriteHistorysX3>();
        control.objVideoInfo = videoInfo;
    }
}
