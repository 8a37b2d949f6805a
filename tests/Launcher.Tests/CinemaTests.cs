using System;
using System.Collections.Generic;
using System.IO;
using EnhancedUI.EnhancedScroller;
using solvodex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Playback and the picture browser from the main scene, up to the engine scenes they load ("Cinema", "PicBrowser",
// which are not in the tree and load empty), and what those scenes' components keep: the play record, the subtitles
// beside a local file and the picture's database record. A test builds the few components of those scenes it needs.
// The app's data folder (the application data folder, here XDG_CONFIG_HOME) is a folder of each test's own.
public class CinemaTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "cinema-tests-" + Guid.NewGuid().ToString("N"));
    private readonly string _configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    private readonly List<string> _loaded = new List<string>();

    public CinemaTests()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_folder, "config"));
        // The player's data folder exists where the player is installed; the code never makes it.
        Directory.CreateDirectory(Path.Combine(_folder, "config", "SolvodexPlayer", "userdata"));
        SceneManager.sceneLoaded += OnSceneLoaded;
        ResourceManager._instance = null;
        LauncherStart.BuildMainScene();
        PlayerLoop.RunFrame();
    }

    public void Dispose()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        PlayerLoop.Reset();
        ResourceManager._instance = null;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);
        Directory.Delete(_folder, true);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        _loaded.Add(scene.name);
    }


    private string LocalFile(string name, byte[] content)
    {
        string path = Path.Combine(_folder, "files", name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, content);
        return path;
    }

    private static string RecordPath
    {
        get { return Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, "VideoPlayRecord.xml"); }
    }

    private static void WriteRecord(string title, float lastTime, int playMode)
    {
        VideoPlayItem item = new VideoPlayItem { Title = title, LastTime = lastTime, PlayMode = playMode };
        XmlSerializer.SaveToXml(RecordPath, new List<VideoPlayItem> { item }, typeof(List<VideoPlayItem>));
    }

    // As the local file list starts a video (FileScrollManager.OnStart), from its window.
    private static void PlayFromTheFileList(string path)
    {
        SceneLoader.Instance.LoadMovieCinema("file://" + path, string.Empty, FileUtils.GetFileName(path), new GameObject("FileScrollManager"));
    }

    // The resume prompt, a copy of the start's ResumeChoice template, when it is the newest popup.
    private static PopupYesNo ResumePrompt
    {
        get
        {
            GameObject window = PopupManager.Instance.PopupCount > 0 ? PopupManager.Instance.LatestPopWindow : null;
            return window != null && window.name == "ResumeChoice(Clone)" ? window.GetComponent<PopupYesNo>() : null;
        }
    }

    // The root of a scene's UI, built inactive: its canvas, which the slates draw in.
    private static GameObject SceneCanvas(string root)
    {
        GameObject scene = new GameObject(root);
        scene.SetActive(false);
        GameObject launcher = LauncherStart.Panel(scene, "LauncherApp", 1920, 1080);
        launcher.AddComponent<Canvas>();
        launcher.AddComponent<SolvodexUISlateBatch>();
        return scene;
    }

    // The cinema scene's player as far as the play record needs it: the player with its title, the video player
    // (its decoder knows the file's length) and the adapter that holds the play mode, started as TypeController does.
    private static PlayerController StartPlayer(float length, VideoPlayMode mode)
    {
        GameObject cinema = SceneCanvas("CinemaViewCalibrator");
        GameObject movie = LauncherStart.Panel(cinema, "LauncherApp/MenuLayer/MoviePlayer", 1920, 1080);
        PlayerController player = movie.AddComponent<PlayerController>();
        LauncherStart.Panel(movie, "UI/Title", 400, 60).AddComponent<SolvodexUISimpleButton>().LabelText = PlayerPrefs.GetString("Title");
        VideoPlayer video = LauncherStart.Child(movie, "VideoPlayer").AddComponent<VideoPlayer>();
        video.gameObject.AddComponent<FFMPEGPlayer>().videoTotalTime = length;
        movie.AddComponent<MediaPlayerAdapter>().UpdateVideoTypeFlag(mode);
        cinema.SetActive(true);
        video.Play(PlayerPrefs.GetString("SDSource"), 0);
        Loop.RunUntil(() => video.IsPlaying);
        return player;
    }

    // Plays on from the given time, then leaves: unloading the cinema scene destroys its player.
    private static void LeaveAt(PlayerController player, float time)
    {
        player.VideoPlaySeek(time);
        Loop.RunUntil(() => MonoBehaviourSingleton<VideoPlayer>.Instance.CurrentPlayTime_s >= time);
        MonoBehaviourSingleton<VideoPlayer>.Instance.Pause();
        UnityEngine.Object.Destroy(player);
        PlayerLoop.RunFrame();
    }

    [Fact]
    public void LocalFileFromTheFileListResumesFromItsRecordInTheCinemaWithItsMode()
    {
        string video = LocalFile("Film.mp4", new byte[16]);
        WriteRecord("Film", 125.5f, (int)VideoPlayMode.VIDEO_PLAY_MODE_360_LR);

        PlayFromTheFileList(video);
        Assert.Equal("Last watched at 00:02:05. Continue?", ResumePrompt.YesNoData.title);
        Assert.Empty(_loaded);

        EventSystem.HostClick(ResumePrompt.transform.Find("yes").gameObject);
        Loop.RunUntil(() => _loaded.Count > 0);
        Assert.Equal(new[] { "Cinema" }, _loaded);
        Assert.Equal("file://" + video, PlayerPrefs.GetString("SDSource"));
        Assert.Equal("Film", PlayerPrefs.GetString("Title"));
        Assert.Equal((int)VideoPlayMode.VIDEO_PLAY_MODE_360_LR, PlayerPrefs.GetInt("PlayMode"));
        Assert.Equal(125.5f, PlayerPrefs.GetFloat("LastTime"));
    }

    [Fact]
    public void DeviceRequestToPlayAFileWithoutRecordLoadsTheCinemaFromTheStartInTheAskedMode()
    {
        string video = LocalFile("Clip.mp4", new byte[16]);

        LauncherStart.RunCommand("play " + video + " 4");
        Loop.RunUntil(() => _loaded.Count > 0);
        Assert.Equal(new[] { "Cinema" }, _loaded);
        Assert.Null(ResumePrompt);
        Assert.Equal(video, PlayerPrefs.GetString("SDSource"));
        Assert.Equal("Clip", PlayerPrefs.GetString("Title"));
        Assert.Equal(4, PlayerPrefs.GetInt("PlayMode"));
        Assert.Equal(-1f, PlayerPrefs.GetFloat("LastTime"));
    }

    [Fact]
    public void PositionIsRecordedWhenThePlayerLeavesAndOfferedAtTheNextStart()
    {
        string video = LocalFile("Trip.mp4", new byte[16]);
        PlayFromTheFileList(video);
        Loop.RunUntil(() => _loaded.Count > 0);
        Assert.False(File.Exists(RecordPath));

        LeaveAt(StartPlayer(600, VideoPlayMode.VIDEO_PLAY_MODE_3D_TB), 185);
        Assert.True(File.Exists(RecordPath));

        // The next start of the launcher.
        PlayerLoop.Reset();
        ResourceManager._instance = null;
        LauncherStart.BuildMainScene();
        PlayerLoop.RunFrame();
        _loaded.Clear();
        PlayFromTheFileList(video);
        Assert.Equal("Last watched at 00:03:05. Continue?", ResumePrompt.YesNoData.title);
        EventSystem.HostClick(ResumePrompt.transform.Find("no").gameObject);
        Loop.RunUntil(() => _loaded.Count > 0);
        Assert.Equal(new[] { "Cinema" }, _loaded);
        Assert.Equal(-1f, PlayerPrefs.GetFloat("LastTime"));
        Assert.Equal((int)VideoPlayMode.VIDEO_PLAY_MODE_3D_TB, PlayerPrefs.GetInt("PlayMode"));
    }

    [Fact]
    public void LeavingInTheLastTenSecondsRecordsTenSecondsBeforeTheEndInPlaceOfTheOldRecord()
    {
        string video = LocalFile("Song.mp4", new byte[16]);
        WriteRecord("Song", 30, 0);
        PlayFromTheFileList(video);
        EventSystem.HostClick(ResumePrompt.transform.Find("yes").gameObject);
        Loop.RunUntil(() => _loaded.Count > 0);

        LeaveAt(StartPlayer(200, VideoPlayMode.VIDEO_PLAY_MODE_2D), 195);

        List<VideoPlayItem> records = (List<VideoPlayItem>)XmlSerializer.LoadFromXml(RecordPath, typeof(List<VideoPlayItem>));
        VideoPlayItem record = Assert.Single(records);
        Assert.Equal("Song", record.Title);
        Assert.Equal(190f, record.LastTime);
    }

    [Fact]
    public void SubtitleFilesBesideALocalVideoAreListed()
    {
        string video = LocalFile("Show.mp4", new byte[16]);
        LocalFile("Show.srt", new byte[0]);
        LocalFile("Show.en.srt", new byte[0]);
        LocalFile("Show.txt", new byte[0]);
        PlayFromTheFileList(video);
        Loop.RunUntil(() => _loaded.Count > 0);

        // The cinema scene's subtitle list in the setting bar.
        GameObject cinema = SceneCanvas("CinemaViewCalibrator");
        GameObject entry = LauncherStart.Panel(cinema, "LauncherApp/MenuLayer/MoviePlayer/PlayController/Settingbar/SubtitleEntry", 238, 404);
        EnhancedScroller scroller = LauncherStart.Panel(entry, "Scroller", 238, 100).AddComponent<EnhancedScroller>();
        scroller.gameObject.AddComponent<SolvodexUISpriteButton>();
        SubtitleShorthandItem item = LauncherStart.Panel(entry, "SubtitleItem", 238, 80).AddComponent<SubtitleShorthandItem>();
        item.SubtitleTextLayer.Font = Resources.Load("font/SourceHanSansCN-Regular") as Font;
        item.gameObject.SetActive(false);
        SubtitleBrowser browser = entry.AddComponent<SubtitleBrowser>();
        browser.myScroller = scroller;
        browser.SubtitleItemObj = item;
        browser.SubtitleDetailItem = LauncherStart.Panel(entry, "SubtitleDetail", 238, 80).AddComponent<SolvodexUISpriteButton>();
        cinema.SetActive(true);

        Loop.RunUntil(() => scroller.GetComponentsInChildren<SubtitleShorthandItem>().Length == 2);
        List<string> found = new List<string>();
        foreach (SubtitleShorthandItem cell in scroller.GetComponentsInChildren<SubtitleShorthandItem>())
        {
            found.Add(cell.SubtitleFullPath);
        }
        found.Sort(StringComparer.Ordinal);
        string folder = Path.GetDirectoryName(video) + "/";
        Assert.Equal(new[] { folder + "Show.en.srt", folder + "Show.srt" }, found);
        Assert.Equal(14 + 78 * 2, scroller.GetComponent<RectTransform>().sizeDelta.y);
        Assert.False(scroller.GetComponent<SolvodexUISpriteButton>().Label.Enabled);
    }

    [Fact]
    public void PanoramaPictureIsSavedToTheVideoDatabaseAndReadBackAsPanoramic()
    {
        // The player's video database, as the app's data holds it: one row of mode and encryption a path.
        string database = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, "Database", "videoinfo.db");
        Directory.CreateDirectory(Path.GetDirectoryName(database));
        using (SQLite.SQLiteConnection connection = new SQLite.SQLiteConnection(database))
        {
            connection.Execute("create table videos (path varchar primary key not null, mode integer, encrypted integer)");
        }
        byte[] png = new byte[24];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 8, 0, 0, 0, 4, 0 }.CopyTo(png, 0);
        string picture = LocalFile("Hall.png", png);

        Assert.True(SceneLoader.Instance.LoadPicBrowser(picture));
        Loop.RunUntil(() => _loaded.Count > 0);
        Assert.Equal(new[] { "PicBrowser" }, _loaded);

        // The picture browser scene's viewer; the database said the picture is a panorama.
        PlayerPrefs.SetInt("Panoed", 1);
        GameObject browser = SceneCanvas("PicBrowser");
        GameObject viewer = browser.transform.Find("LauncherApp").gameObject;
        ExplorePicture explore = viewer.AddComponent<ExplorePicture>();
        explore.picture = LauncherStart.Panel(viewer, "Picture", 1050, 500).AddComponent<RawImage>();
        explore.skybox = LauncherStart.Child(browser, "Skybox");
        explore.skybox.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Skybox/Panorama"));
        browser.SetActive(true);
        Loop.RunUntil(() => explore.isPicturePanoed());
        Assert.Equal(2048, explore.skybox.GetComponent<Renderer>().material.mainTexture.width);

        VideoStartArgs args = new VideoStartArgs { VideoPath = picture };
        MonoBehaviourSingleton<ReadDataBase>.Instance.AnalyzeDataBase(args);
        Assert.Equal(1, args.Panoed);
        using (SQLite.SQLiteConnection connection = new SQLite.SQLiteConnection(database))
        {
            Assert.Equal(16, connection.ExecuteScalar<int>("select mode from videos where path = ?", picture));
        }
    }
}
