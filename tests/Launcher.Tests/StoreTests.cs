/*
 * Builds the launcher's main scene for each test with its own XDG_CONFIG_HOME folder, then checks
 * category lists, video and app details, favourites, search and paid app downloads. The folder is
 * set before the scene is built, so ResourceManager's user data folder, and with it the favourites
 * file, lands inside it; Dispose restores the old variable and deletes the folder. Helpers open a
 * list page through the window group, read the poster titles in view, find popup templates beside
 * the home page's PopTips, and read saved IDs from the XML files. Tests click through RunCommand
 * paths and wait for server replies with Loop.RunUntil.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The store and video library as the launcher's start builds them: a category's list from the server, video and app
// details, favourites and search.
public class StoreTests : IDisposable
{
    private const string Menu = "UI/ViewCalibrator/LauncherApp/MenuLayer/";

    /// <summary>
    /// Per-test folder that ResourceManager.Instance.USER_DATA_FOLD resolves under, as the
    /// favourites test asserts.
    /// </summary>
    private readonly string _configHome;
    /// <summary>
    /// Value the variable had before the test; restoring a null removes the variable again.
    /// </summary>
    private readonly string _oldConfigHome;

    public StoreTests()
    {
        // The launcher keeps its favourites and history in the user's application data folder; each test has its own.
        _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        // Guid format "N" gives 32 hex digits without hyphens, so each test's folder name is
        // unique.
        _configHome = Path.Combine(Path.GetTempPath(), "store-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);
        // Must follow setting the variable: a ResourceManager built earlier would keep the
        // previous test's folder.
        ResourceManager._instance = null;
        LauncherStart.BuildMainScene();
        PlayerLoop.RunFrame();
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        ResourceManager._instance = null;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
        // Nothing may have been written, so the folder can be missing; deletion is recursive.
        if (Directory.Exists(_configHome))
        {
            Directory.Delete(_configHome, true);
        }
    }


    // The page a home cover of the given type opens.
    private static GameObject OpenVideoPage(WindowType type)
    {
        // Same group and type a home cover carries; after one frame the list window exists, and
        // Find returns null if it does not.
        LauncherApp.Instance.ActiveWindowGroup(new WindowData { WinGroup = WindowGroup.WINDOW_GROUP_VIDEO, WinType = type });
        PlayerLoop.RunFrame();
        return GameObject.Find(Menu + "Video/ListWindow");
    }

    // The titles on the posters in view below the object, in order of title.
    private static List<string> Shown(GameObject parent)
    {
        // Empty poster slots carry no data and are skipped; ordinal sorting of zero-padded titles
        // keeps "Film 09" before "Film 10", so the result does not depend on layout order.
        return parent.transform.Find("Scroller").GetComponentsInChildren<Poster>()
            .Where(p => p.PosterData != null).Select(p => p.PosterData.ImageText).OrderBy(t => t, StringComparer.Ordinal).ToList();
    }

    private static GameObject Template(string name)
    {
        // The popup templates are siblings of the home page's PopTips under one parent.
        Transform templates = GameObject.Find(Menu + "Home").GetComponent<HomeTypeWindow>().PopTips.transform.parent;
        return templates.Find(name).gameObject;
    }

    private static List<string> SavedIds(string file)
    {
        // Collects the ID attribute of every element at any depth, in document order.
        return XDocument.Load(file).Descendants().Where(e => e.Attribute("ID") != null).Select(e => e.Attribute("ID").Value).ToList();
    }

    [Fact]
    public void CategoryListPagesThroughTheServersRepliesAndFiltersByTag()
    {
        GameObject list = OpenVideoPage(WindowType.WINDOW_TYPE_3DVIDEO);
        Loop.RunUntil(() => Shown(list).Count == 8);
        // Range(1, 8) yields 1 to 8, so the first view shows "Film 01" to "Film 08".
        Assert.Equal(Enumerable.Range(1, 8).Select(n => "Film " + n.ToString("00")), Shown(list));

        // The next page brings the third row into view; its films come with the server's second page.
        LauncherStart.RunCommand("click " + Menu + "Video/ListWindow/PageTurn/Next");
        Loop.RunUntil(() => Shown(list).Contains("Film 12"));
        // Range(5, 8) yields 5 to 12: the view moved on by one row of four, dropping Film 01 to 04
        // and adding Film 09 to 12.
        Assert.Equal(Enumerable.Range(5, 8).Select(n => "Film " + n.ToString("00")), Shown(list));

        // Single throws unless exactly one tag reads "Space".
        Tag space = list.transform.Find("ClassScrollList").GetComponentsInChildren<Tag>().Single(t => t.TagText == "Space");
        EventSystem.HostClick(space.gameObject);
        Loop.RunUntil(() => Shown(list).Contains("Space 1"));
        Assert.Equal(new[] { "Space 1", "Space 2" }, Shown(list));
        // Two results fill less than a page, so Next is disabled.
        Assert.False(GameObject.Find(Menu + "Video/ListWindow/PageTurn/Next").GetComponent<solvodex.SolvodexUISimpleButton>().enabled);
    }

    [Fact]
    public void VideoDetailsOpenFromAPosterOfTheList()
    {
        GameObject list = OpenVideoPage(WindowType.WINDOW_TYPE_3DVIDEO);
        Loop.RunUntil(() => Shown(list).Contains("Film 01"));

        // Poster#1 of the first row holds Film 01, whose id 101 shows up in the details url.
        LauncherStart.RunCommand("click " + Menu + "Video/ListWindow/Scroller/Container/VerticalPostsX4(Clone)/Poster#1");
        GameObject popup = GameObject.Find(Menu + "VideoInfoWindow(Clone)");
        Assert.NotNull(popup);
        VideoInfoLayout layout = popup.GetComponentInChildren<VideoInfoLayout>();
        Loop.RunUntil(() => layout.VideoTitle == "Film 01");
        Assert.Equal("http://m.api.vrvideo.example/rom/getMovieInfo?id=101", popup.GetComponent<VideoInfoWindow>().videoInfoUrl);
        Assert.Equal("A. Star", layout.StarName);
        // Only the details popup is open; the list page does not count as a popup.
        Assert.Equal(1, PopupManager.Instance.PopupCount);
    }

    [Fact]
    public void AppPosterOpensTheAppDetailsOfItsId()
    {
        GameObject list = OpenVideoPage(WindowType.WINDOW_TYPE_APP);
        Loop.RunUntil(() => Shown(list).Contains("App 5"));

        // Poster#1 here is App 5, matching the id=5 in the url asserted below.
        LauncherStart.RunCommand("click " + Menu + "Video/ListWindow/Scroller/Container/VerticalPostsX4(Clone)/Poster#1");
        GameObject popup = GameObject.Find(Menu + "AppInfoWindow(Clone)");
        Assert.NotNull(popup);
        Assert.Equal("http://m.api.vrstore.example/rom/getAppInfo?id=5", popup.GetComponent<AppInfoWindow>().appInfoUrl);
        // The button's label is set a frame after the popup opens.
        PlayerLoop.RunFrame();
        Assert.Equal(LocalStrings.Instance().Get(51225), popup.transform.Find("AppInfoLayout/DetailButton").GetComponent<solvodex.SolvodexUISimpleButton>().LabelText);

        // The comments tab tapped twice lists the app's two comments once: there is no further page to turn to.
        Func<string, object> field = name => typeof(AppInfoWindow).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(popup.GetComponent<AppInfoWindow>());
        for (int i = 0; i < 2; i++)
        {
            LauncherStart.RunCommand("click " + Menu + "AppInfoWindow(Clone)/AppInfoLayout/CommentButton");
            // Each tap waits for its comment request to finish; the cast fails if the field's type
            // changes.
            Assert.True(Loop.RunUntil(() => ((ResourceManager.StringRequest)field("_commentDataReq")).Completed));
        }
        LauncherStart.RunCommand("click " + Menu + "AppInfoWindow(Clone)/AppInfoLayout/PageDown");
        // With only two comments there is no next page, so PageDown leaves the index at 0.
        Assert.Equal(0, field("CurrentCommentatorIndex"));
    }

    [Fact]
    public void FavouriteAddedInTheDetailsIsListedAndRemovedThroughItsFile()
    {
        // Opens the details directly with the film's url, without going through the list.
        GameObject details = LauncherApp.Instance.OpenPopupVideoInfo(Template("VideoInfoWindow"), "http://m.api.vrvideo.example/rom/getMovieInfo?id=101");
        VideoInfoLayout layout = details.GetComponentInChildren<VideoInfoLayout>();
        Loop.RunUntil(() => layout.VideoTitle == "Film 01");
        string file = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, "MyFavoriteFile.xml");
        Assert.StartsWith(_configHome, file);
        // The file does not exist until the first favourite is saved.
        Assert.False(File.Exists(file));

        LauncherStart.RunCommand("click " + Menu + "VideoInfoWindow(Clone)/VideoInfoLayout/FavoriteButton");
        // The click writes the file at once; no frame runs before it is read.
        Assert.Equal(new[] { "101" }, SavedIds(file));
        LauncherStart.RunCommand("key Escape");
        Loop.RunUntil(() => !details);

        LauncherApp.Instance.OpenFavoriteOrHistory(Template("FavoriteHistoryWindow"), FHScrollControl.EN_FHWindowType.EN_FAVORITE, true, null);
        string window = Menu + "FavoriteHistoryWindow(Clone)/";
        FavoriteHistoryItem item = null;
        // The ?. covers the frames before the item exists; the wait ends only once it also holds
        // data.
        Loop.RunUntil(() => (item = GameObject.Find(window + "Scroller/Container/FavoriteHistorysX3(Clone)/Item#1")?.GetComponent<FavoriteHistoryItem>()) != null && item.itemData != null);
        Assert.Equal("Film 01", item.itemData.Name);

        // In edit mode a click removes the entry from the file at once.
        LauncherStart.RunCommand("click " + window + "NoEditButton");
        LauncherStart.RunCommand("click " + window + "Scroller/Container/FavoriteHistorysX3(Clone)/Item#1");
        Assert.Empty(SavedIds(file));
        // Removal also clears the item's data, and with no entries left the "nodata" image is
        // shown.
        Assert.Null(item.itemData);
        Assert.True(GameObject.Find(window + "nodata").GetComponent<solvodex.SolvodexUIRawImage>().enabled);
    }

    [Fact]
    public void SearchTypedOnTheKeyboardShowsItsResultPage()
    {
        GameObject list = OpenVideoPage(WindowType.WINDOW_TYPE_3DVIDEO);
        Loop.RunUntil(() => Shown(list).Count == 8);
        LauncherStart.RunCommand("click " + Menu + "Video/ListWindow/SearchEntry");
        // Opening search replaces the Video page.
        Assert.Null(GameObject.Find(Menu + "Video"));
        Assert.NotNull(GameObject.Find(Menu + "Search/SearchPage"));

        // The keyword holds a space, which the request carries encoded.
        LauncherStart.RunCommand("type vr");
        LauncherStart.RunCommand("click " + Menu + "Search/Keyboard/SpecialKeys/Space");
        LauncherStart.RunCommand("type show");
        // Enter submits the keyword and swaps the search page for the result page.
        LauncherStart.RunCommand("click " + Menu + "Search/Keyboard/SpecialKeys/Enter");
        GameObject results = GameObject.Find(Menu + "Search/ResultPage/ResultList");
        Assert.NotNull(results);
        Assert.Null(GameObject.Find(Menu + "Search/SearchPage"));
        Loop.RunUntil(() => Shown(results).Count == 4);
        Assert.Equal(new[] { "VR 1", "VR 2", "VR 3", "VR 4" }, Shown(results));
        // The bar shows the quoted keyword, the result count and a local string, with no spaces
        // between them.
        Assert.Equal("\"vr show\"4" + LocalStrings.Instance().Get(51449),
            GameObject.Find(Menu + "Search/ResultPage/ResultInformationBar/Text").GetComponent<solvodex.SolvodexUIText>().TextString);
    }

    // The details of a paid app as its poster opens them, once the server has answered whether it is bought.
    private static GameObject PaidAppDetails(string id)
    {
        GameObject details = LauncherApp.Instance.OpenPopupAppInfo(Template("AppInfoWindow"), "http://m.api.vrstore.example/rom/getAppInfo?id=" + id, null);
        PlayerLoop.RunFrame();
        // The wait's result is asserted, so a paid app whose button never appears fails here
        // instead of at a later click.
        Assert.True(Loop.RunUntil(() => details.transform.Find("AppInfoLayout/DownloadButton").gameObject.activeSelf));
        return details;
    }

    [Fact]
    public void BoughtPaidAppIsDownloadedOnceInstalledAndPlayedWhileAnUnboughtOneIsNot()
    {
        AppDownloadManager downloads = AppDownloadManager.Instance();
        GameObject unbought = PaidAppDetails("9103");
        LauncherStart.RunCommand("click " + Menu + "AppInfoWindow(Clone)/AppInfoLayout/DownloadButton");
        PlayerLoop.RunFrames(5);
        // Five frames after the click there is still no download item, and the app is not
        // installed.
        Assert.Null(downloads.GetDownloadingItem("9103"));
        Assert.False(SolvodexJNI.IsAppExist("com.standin.unbought"));
        LauncherStart.RunCommand("key Escape");
        // Waiting until the first popup is destroyed makes the "AppInfoWindow(Clone)" paths below
        // refer only to the second.
        Assert.True(Loop.RunUntil(() => !unbought));

        PaidAppDetails("9102");
        LauncherStart.RunCommand("click " + Menu + "AppInfoWindow(Clone)/AppInfoLayout/DownloadButton");
        Assert.True(Loop.RunUntil(() => SolvodexJNI.IsAppExist("com.standin.paid")));
        // The whole apk came at once: the download counts as finished and is not fetched again.
        PlayerLoop.RunFrames(30);
        Assert.Null(downloads.GetDownloadingItem("9102"));
        // The downloaded apk is kept under the temp folder of the persistent data path, holding
        // exactly the bytes served.
        Assert.Equal("PK-standin-paid", File.ReadAllText(Path.Combine(Application.persistentDataPath, "temp", "com.standin.paid.apk")));

        Assert.True(Loop.RunUntil(() => GameObject.Find(Menu + "AppInfoWindow(Clone)/AppInfoLayout/PlayButton") != null));
        LauncherStart.RunCommand("click " + Menu + "AppInfoWindow(Clone)/AppInfoLayout/PlayButton");
        // Playing records one use of the package in the "packageusage" preferences.
        Assert.Equal(1, SolvodexJNI.SharedPreferencesGetInt("packageusage", "com.standin.paid"));
        // The device lives as long as the test run: the app leaves it.
        SolvodexJNI.DeleteAndroidApp("com.standin.paid");
        // The usage count is removed too, so another test starts again from no recorded use.
        SolvodexJNI.SharedPreferencesRemove("packageusage", "com.standin.paid");
    }
}
