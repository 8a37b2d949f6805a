/*
 * Exercises downloads, installed and cloud apps, and local files against a freshly started
 * launcher. The constructor points XDG_PICTURES_DIR at a temporary Pictures folder that sits
 * beside a Videos folder, signs the account out, and clears the ResourceManager and
 * M3U8DownloadManager singletons before it builds the scene. It also collects the texts of
 * POP_NOTIFICATION_TIPS messages into _tips. Dispose undoes each of these steps and deletes the
 * folder. The helpers read what is on screen, putting cells and tiles back into list order, and
 * confirm yes/no popups. Tests act through LocalWindowManager.ActiveWindow, click commands and
 * EventSystem.HostClick, and use Loop.RunUntil wherever the work spans frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using solvodex;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// Downloads, installed and cloud apps and local files, as the launcher's start builds them: the local manager on the
// home page and the downloads list the settings bar opens.
public class DownloadsTests : IDisposable
{
    /// <summary>
    /// The prefix ends in a slash, so child paths can be appended to it directly.
    /// </summary>
    private const string Local = "UI/ViewCalibrator/LauncherApp/MenuLayer/Home/LocalWindowManager/";

    [DllImport("almevel_unity")]
    private static extern void StandIn_AddPackage(string package);

    /// <summary>
    /// Each test instance gets its own folder, so files from other runs never show in the list.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "downloads-tests-" + Guid.NewGuid().ToString("N"));
    private readonly string _pictures;
    private readonly List<string> _tips = new List<string>();

    // The user's folders are the pictures folder the system names and the Videos folder beside it.
    public DownloadsTests()
    {
        // The previous value is kept so that Dispose can restore it.
        _pictures = Environment.GetEnvironmentVariable("XDG_PICTURES_DIR");
        Directory.CreateDirectory(Path.Combine(_folder, "Pictures"));
        Directory.CreateDirectory(Path.Combine(_folder, "Videos"));
        Environment.SetEnvironmentVariable("XDG_PICTURES_DIR", Path.Combine(_folder, "Pictures"));
        // The device keeps no signed-in account, so no sign-in runs on its own.
        SolvodexJNI.UserLogout();
        ResourceManager._instance = null;
        // The download manager takes its record's folder once, as at a fresh launcher start.
        typeof(M3U8DownloadManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        LauncherStart.BuildMainScene();
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.POP_NOTIFICATION_TIPS, OnTips);
        PlayerLoop.RunFrames(2);
    }

    public void Dispose()
    {
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.POP_NOTIFICATION_TIPS, OnTips);
        PlayerLoop.Reset();
        ResourceManager._instance = null;
        Environment.SetEnvironmentVariable("XDG_PICTURES_DIR", _pictures);
        Directory.Delete(_folder, true);
    }

    private void OnTips(MessageBase message)
    {
        // The cast assumes every POP_NOTIFICATION_TIPS message is a MessagePopNotification.
        _tips.Add(((MessagePopNotification)message).text);
    }


    // The scene's templates root is inactive; the file window holds one of its templates.
    private static GameObject Template(string name)
    {
        // Looks in the parent of the file window's yes/no popup, so this works only while a
        // FileScrollManager is in the scene.
        return UnityEngine.Object.FindObjectOfType<FileScrollManager>()._yesnoPopup.transform.parent.Find(name).gameObject;
    }

    // The cells shown, in the list's order (the scroller reuses cells, so their order below it is not the list's).
    private static List<string> ShownFiles()
    {
        return GameObject.Find(Local + "FileScrollManager").GetComponentsInChildren<LocalFileItem>().OrderBy(cell => cell.DataIndex).Select(cell => cell.ItemData.path).ToList();
    }

    // The tiles shown, row by row from the top.
    private static List<AppIcon> ShownApps(string window)
    {
        // Tiles without item data are empty cells and are skipped; because OrderByDescending is
        // stable, tiles in the same row keep their hierarchy order.
        return GameObject.Find(Local + window).GetComponentsInChildren<AppIcon>().Where(tile => tile.itemData != null)
            .OrderByDescending(tile => ((RectTransform)tile.transform.parent).anchoredPosition.y).ToList();
    }

    private static AppIcon ShownApp(string window, string package)
    {
        return ShownApps(window).FirstOrDefault(tile => tile.itemData.appdata.packageName == package);
    }

    private static void ClickYes()
    {
        // Thirty frames are run so the popup exists before the yes button is looked up; the lookup
        // throws if none is shown. The frame afterwards lets the click take effect.
        PlayerLoop.RunFrames(30);
        EventSystem.HostClick(UnityEngine.Object.FindObjectOfType<PopupYesNo>().transform.Find("yes").gameObject);
        PlayerLoop.RunFrame();
    }

    [Fact]
    public void VideoDownloadWritesItsSegmentsAndRecordAndTheListDeletesIt()
    {
        M3U8DownloadManager manager = M3U8DownloadManager.Instance();
        // The id is cleared first so that a record left by an earlier test cannot already mark it
        // as downloaded.
        manager.NotifyDeleteItem("dl9001");
        string media = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, "media", "Standin Download.mp4");
        string record = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, "m3u8config.xml");

        // As the video detail's Download button queues a film.
        manager.AddDownLoadList(new M3U8FileInfo { id = "dl9001", name = "Standin Download", image = string.Empty, duration = "", year = "" });
        Assert.True(Loop.RunUntil(() => manager.GetM3U8FileState("dl9001") == M3U8DownloadManager.M3U8FileState.Downloaded));
        // The two segments' contents are appended in order into one media file.
        Assert.Equal("SEGMENT-0;SEGMENT-1;", File.ReadAllText(media));
        M3U8FileInfo saved = null;
        // The record may be written after the state changes, so the file is polled; a file that
        // reads as null counts as an empty list.
        Assert.True(Loop.RunUntil(() => (saved = ((List<M3U8FileInfo>)XmlSerializer.LoadFromXml(record, typeof(List<M3U8FileInfo>)) ?? new List<M3U8FileInfo>())
            .SingleOrDefault(info => info.id == "dl9001")) != null));
        Assert.Equal(2, saved.totalnum);

        LauncherApp.Instance.OpenModalPopup(Template("DownloadScrollWindow"), true, null);
        DownloadItem item = null;
        Assert.True(Loop.RunUntil(() => (item = UnityEngine.Object.FindObjectOfType<DownloadScrollControl>().GetComponentsInChildren<DownloadItem>()
            .FirstOrDefault(tile => tile.itemData != null && tile.itemData.id == "dl9001")) != null));
        // A finished download is listed in the DL_Ed state.
        Assert.Equal(DownloadItemLayoutInfo.DL_STATE.DL_Ed, item.itemData.dlstate);

        // In edit mode a tile asks before its film is deleted.
        EventSystem.HostClick(UnityEngine.Object.FindObjectOfType<DownloadScrollControl>().transform.Find("NoEditButton").gameObject);
        EventSystem.HostClick(item.gameObject);
        ClickYes();
        Assert.Equal(M3U8DownloadManager.M3U8FileState.UnDownloaded, manager.GetM3U8FileState("dl9001"));
        // Confirming both resets the state and removes the media file.
        Assert.False(File.Exists(media));
    }

    [Fact]
    public void VideoDownloadGoesOnOnceASegmentTheServerMissedIsBack()
    {
        M3U8DownloadManager manager = M3U8DownloadManager.Instance();
        manager.NotifyDeleteItem("dl9001");
        string media = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, "media", "Standin Download.mp4");
        string segment = Path.Combine(ServerFixture.DataFolder, "downloads", "dl9001", "seg1.ts");
        bool missed = false;
        Application.LogCallback onLog = (message, stackTrace, type) => { if (message.Contains("Status Code: 404")) missed = true; };
        Application.logMessageReceived += onLog;
        // With the segment file moved away, the server answers 404 for it until the file is moved
        // back.
        File.Move(segment, segment + ".away");
        // The finally block restores the segment even when the wait fails, so later tests find the
        // file in place.
        try
        {
            manager.AddDownLoadList(new M3U8FileInfo { id = "dl9001", name = "Standin Download", image = string.Empty, duration = "", year = "" });
            Assert.True(Loop.RunUntil(() => missed));
        }
        finally
        {
            File.Move(segment + ".away", segment);
            Application.logMessageReceived -= onLog;
        }
        // After the segment is back, the same download completes with both segments, without being
        // queued again.
        Assert.True(Loop.RunUntil(() => manager.GetM3U8FileState("dl9001") == M3U8DownloadManager.M3U8FileState.Downloaded));
        Assert.Equal("SEGMENT-0;SEGMENT-1;", File.ReadAllText(media));
        manager.NotifyDeleteItem("dl9001");
    }

    [Fact]
    public void VideoDownloadStoppedPartWayIsResumedAtTheNextStart()
    {
        // The launcher ended when one of the film's two segments was in: its record says so.
        M3U8DownloadManager.Instance().NotifyDeleteItem("dl9001");
        M3U8FileInfo stopped = new M3U8FileInfo { id = "dl9001", name = "Standin Download", image = string.Empty, duration = "", year = "", totalnum = 2, downloadnum = 1 };
        // The record says one of two segments is in, as if the launcher had stopped part way.
        XmlSerializer.SaveToXml(Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, "m3u8config.xml"), new List<M3U8FileInfo> { stopped }, typeof(List<M3U8FileInfo>));

        // Resetting the loop, clearing both singletons and rebuilding the scene stands for a fresh
        // start that reads the saved record.
        PlayerLoop.Reset();
        ResourceManager._instance = null;
        typeof(M3U8DownloadManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        LauncherStart.BuildMainScene();
        // Reaching Downloaded shows that the new start read the record and fetched the remaining
        // segment.
        Assert.True(Loop.RunUntil(() => M3U8DownloadManager.Instance().GetM3U8FileState("dl9001") == M3U8DownloadManager.M3U8FileState.Downloaded));
        M3U8DownloadManager.Instance().NotifyDeleteItem("dl9001");
    }

    [Fact]
    public void CloudAppPackageDownloadedIsInstalledAndListedWithTheInstalledApps()
    {
        AppDownloadManager downloads = AppDownloadManager.Instance();
        downloads.NotifyDeleteItem("9101");
        // The account is signed in with a session.
        AccountManager.Instance._id = "U9";
        AccountManager.Instance._sessionid = "S9";
        LocalWindowManager.ActiveWindow(ManagerType.WINDOW_CLOUDAPP);
        Assert.True(Loop.RunUntil(() => ShownApp("CloudAppScroll", "com.standin.game") != null));

        EventSystem.HostClick(ShownApp("CloudAppScroll", "com.standin.game").gameObject);
        // Clicking the cloud tile starts a download at once, kept under id 9101.
        AppDownloader downloader = downloads.GetDownloadingItem("9101");
        Assert.NotNull(downloader);
        // Both the install and the tip with text 51412 are waited for, because they arrive over
        // several frames.
        Assert.True(Loop.RunUntil(() => SolvodexJNI.IsAppExist("com.standin.game") && _tips.Contains(LocalStrings.Instance().Get(51412))));
        // The package is saved under the persistent data path's temp folder, named after the
        // package.
        Assert.Equal("PK-standin-package", File.ReadAllText(Path.Combine(Application.persistentDataPath, "temp", "com.standin.game.apk")));

        // Switching to the app window relists installed apps, and the new package is among them.
        LocalWindowManager.ActiveWindow(ManagerType.WINDOW_APP);
        Assert.True(Loop.RunUntil(() => ShownApp("AppScrollControl", "com.standin.game") != null));
        downloads.NotifyDeleteItem("9101");
    }

    [Fact]
    public void InstalledAppLaunchedComesFirstAndIsUninstalledFromTheGrid()
    {
        StandIn_AddPackage("com.standin.player");
        StandIn_AddPackage("com.standin.viewer");
        LocalWindowManager.ActiveWindow(ManagerType.WINDOW_APP);
        Assert.True(Loop.RunUntil(() => ShownApp("AppScrollControl", "com.standin.viewer") != null));

        EventSystem.HostClick(ShownApp("AppScrollControl", "com.standin.viewer").gameObject);
        // Leaving the window and coming back rebuilds the grid, which then puts the app just
        // launched first.
        LocalWindowManager.ActiveWindow(ManagerType.WINDOW_FILE);
        LocalWindowManager.ActiveWindow(ManagerType.WINDOW_APP);
        Assert.True(Loop.RunUntil(() => ShownApps("AppScrollControl")[0].itemData.appdata.packageName == "com.standin.viewer"));

        // Delete switches the grid into delete mode, so the next tile click asks before
        // uninstalling.
        LauncherStart.RunCommand("click " + Local + "AppScrollControl/Delete");
        EventSystem.HostClick(ShownApp("AppScrollControl", "com.standin.viewer").gameObject);
        ClickYes();
        Assert.True(Loop.RunUntil(() => ShownApp("AppScrollControl", "com.standin.viewer") == null));
        Assert.False(SolvodexJNI.IsAppExist("com.standin.viewer"));
        // Uninstalling also sets the app's "packageusage" count to 0.
        Assert.Equal(0, SolvodexJNI.SharedPreferencesGetInt("packageusage", "com.standin.viewer"));
        Assert.NotNull(ShownApp("AppScrollControl", "com.standin.player"));
    }

    [Fact]
    public void SystemAppIsNotUninstalled()
    {
        // A package under com.android is added here to check that it is refused.
        StandIn_AddPackage("com.android.settings");
        LocalWindowManager.ActiveWindow(ManagerType.WINDOW_APP);
        Assert.True(Loop.RunUntil(() => ShownApp("AppScrollControl", "com.android.settings") != null));

        LauncherStart.RunCommand("click " + Local + "AppScrollControl/Delete");
        EventSystem.HostClick(ShownApp("AppScrollControl", "com.android.settings").gameObject);
        ClickYes();
        PlayerLoop.RunFrames(2);
        // The refusal shows up as tip 51374, and the app stays installed and listed.
        Assert.Contains(LocalStrings.Instance().Get(51374), _tips);
        Assert.True(SolvodexJNI.IsAppExist("com.android.settings"));
        Assert.NotNull(ShownApp("AppScrollControl", "com.android.settings"));
    }

    [Fact]
    public void LocalFilesAreListedFromTheUsersFoldersFilteredByTypeAndDeleted()
    {
        string picture = Path.Combine(_folder, "Pictures", "a.png");
        string video = Path.Combine(_folder, "Videos", "b.mp4");
        string package = Path.Combine(_folder, "Videos", "com.standin.tool.apk");
        File.WriteAllText(picture, "png");
        // notes.txt is not a listed type, so only the other three files appear.
        File.WriteAllText(Path.Combine(_folder, "Pictures", "notes.txt"), "text");
        File.WriteAllText(video, "mp4");
        File.WriteAllText(package, "apk");
        // The files window lists the folders each time it is opened.
        LocalWindowManager.ActiveWindow(ManagerType.WINDOW_APP);
        // Switching away from the files window and back makes it list the folders again.
        LocalWindowManager.ActiveWindow(ManagerType.WINDOW_FILE);
        Assert.True(Loop.RunUntil(() => ShownFiles().Count == 3));
        // Pictures are listed before Videos, and each folder's files keep their order.
        Assert.Equal(new[] { picture, video, package }, ShownFiles());

        // ClassVid, ClassPic and ClassAll filter the list to videos, pictures and all types.
        LauncherStart.RunCommand("click " + Local + "FileScrollManager/ClassVid");
        Assert.True(Loop.RunUntil(() => ShownFiles().Count == 1));
        Assert.Equal(new[] { video }, ShownFiles());
        LauncherStart.RunCommand("click " + Local + "FileScrollManager/ClassPic");
        Assert.True(Loop.RunUntil(() => ShownFiles().SequenceEqual(new[] { picture })));

        // In delete mode a click deletes the file.
        LauncherStart.RunCommand("click " + Local + "FileScrollManager/ClassAll");
        Assert.True(Loop.RunUntil(() => ShownFiles().Count == 3));
        LauncherStart.RunCommand("click " + Local + "FileScrollManager/Delete");
        // In delete mode a click deletes without a popup, and the list shows the change after one
        // frame.
        EventSystem.HostClick(GameObject.Find(Local + "FileScrollManager").GetComponentsInChildren<LocalFileItem>().Single(cell => cell.ItemData.path == picture).gameObject);
        PlayerLoop.RunFrame();
        Assert.Equal(new[] { video, package }, ShownFiles());
        Assert.False(File.Exists(picture));
    }
}
