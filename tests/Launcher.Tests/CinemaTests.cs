/*
 * Plays short MP4 files written into a per-test folder, then drives the cinema, its setting bar
 * and the picture browser with launcher commands, clicks and key presses. The checks cover the
 * video singleton, the scene loader's state and the play record saved as XML in the app's data
 * folder. The constructor points XDG_CONFIG_HOME at a fresh folder before building the main scene,
 * and Dispose restores the variable and deletes the folder. The video files hold no picture: only
 * a movie header, whose length the decoder reads as the video's duration. Waits use Loop.RunUntil,
 * because loading, seeking and replies take several frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EnhancedUI.EnhancedScroller;
using solvodex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Playback and the picture browser as a user runs them from the launcher's start: the "Cinema" and "PicBrowser"
// scenes load through the start's builders, and the video's length comes from its MP4 header. The app's data folder
// (the application data folder, here XDG_CONFIG_HOME) is a folder of each test's own.
public class CinemaTests : IDisposable
{
    private const string Player = "CinemaViewCalibrator/LauncherApp/MenuLayer/MoviePlayer/";
    private const string Bar = Player + "UI/SettingBar/Local/";
    private const string Home = "UI/ViewCalibrator/LauncherApp/MenuLayer/Home";

    /// <summary>
    /// A folder unique to each test (the Guid's N format has no dashes). Config and files are
    /// created under it, and Dispose deletes it with everything inside.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "cinema-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The variable's value before the test, put back in Dispose. If it was unset this is null, and
    /// setting null removes the variable again.
    /// </summary>
    private readonly string _configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

    public CinemaTests()
    {
        // Set before the resource manager is rebuilt and the scene built, so the app's data
        // folder, and with it the play record, lies inside this test's folder.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_folder, "config"));
        ResourceManager._instance = null;
        LauncherStart.BuildMainScene();
        PlayerLoop.RunFrame();
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        ResourceManager._instance = null;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);
        Directory.Delete(_folder, true);
    }

    private string LocalFile(string name, byte[] content)
    {
        // Every file a test writes goes into files/ under the test's folder, which is created on
        // first use.
        string path = Path.Combine(_folder, "files", name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, content);
        return path;
    }

    // An MP4 file of the given length: its type box, an empty media box and the movie header the length is read from.
    private string Video(string name, int seconds)
    {
        return LocalFile(name, Mp4(seconds));
    }

    internal static byte[] Mp4(int seconds)
    {
        // mvhd content, version 0, so ReadDuration skips 3 + 2*4 bytes after the version byte.
        // Bytes 12-15 hold the time scale, 0x03E8 = 1000 per second, and bytes 16-19 hold the
        // duration in those units. For 600 s that is 600000, and 600000 / 1000 gives back 600.
        byte[] header = new byte[100];
        header[15] = 0xE8;
        header[14] = 0x03;
        BitConverter.GetBytes(seconds * 1000).Reverse().ToArray().CopyTo(header, 16);
        // FindMovieHeader steps over ftyp (20 bytes) and mdat (72 bytes), then enters moov (116
        // bytes) and finds mvhd (108 bytes) inside it.
        return Box("ftyp", Encoding.ASCII.GetBytes("isom\0\0\0\0isom")).Concat(Box("mdat", new byte[64])).Concat(Box("moov", Box("mvhd", header))).ToArray();
    }

    private static byte[] Box(string type, byte[] content)
    {
        // The four size bytes count the 8-byte header as well as the content and are written most
        // significant byte first, as ReadBigEndian reads them.
        return BitConverter.GetBytes(8 + content.Length).Reverse().Concat(Encoding.ASCII.GetBytes(type)).Concat(content).ToArray();
    }

    private static string RecordPath
    {
        get { return Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, "VideoPlayRecord.xml"); }
    }

    private static VideoPlayItem Record()
    {
        // Exactly one record must be saved; a second entry for the same title fails the test.
        return Assert.Single((List<VideoPlayItem>)XmlSerializer.LoadFromXml(RecordPath, typeof(List<VideoPlayItem>)));
    }

    private static VideoPlayer Video()
    {
        return MonoBehaviourSingleton<VideoPlayer>.Instance;
    }

    // As the local file list starts a video (FileScrollManager.OnStart), from its window.
    private static void PlayFromTheFileList(string path)
    {
        SceneLoader.Instance.LoadMovieCinema("file://" + path, string.Empty, FileUtils.GetFileName(path), new GameObject("FileScrollManager"));
    }

    // Waits until the cinema is shown and the video plays.
    private static void InTheCinema()
    {
        // Video() is null until the cinema has loaded, so it is checked before IsPlaying.
        Assert.True(Loop.RunUntil(() => SceneLoader.Instance.State == SceneLoader.SceneState.Cinema && Video() != null && Video().IsPlaying));
    }

    // The back key, until the launcher is back in its main scene.
    private static void BackToTheLauncher()
    {
        // At most five presses, stopping as soon as the state leaves Cinema, then waits for the
        // main scene.
        for (int i = 0; i < 5 && SceneLoader.Instance.State == SceneLoader.SceneState.Cinema; i++)
        {
            LauncherStart.RunCommand("key Escape");
        }
        Assert.True(Loop.RunUntil(() => SceneLoader.Instance.State == SceneLoader.SceneState.Main));
    }

    // The resume prompt, a copy of the start's ResumeChoice template, when it is the newest popup.
    private static PopupYesNo ResumePrompt
    {
        get
        {
            // LatestPopWindow is read only when a popup is open. Any other newest window gives
            // null.
            GameObject window = PopupManager.Instance.PopupCount > 0 ? PopupManager.Instance.LatestPopWindow : null;
            return window != null && window.name == "ResumeChoice(Clone)" ? window.GetComponent<PopupYesNo>() : null;
        }
    }

    private static void Click(string path)
    {
        GameObject target = GameObject.Find(path);
        // The path is the assertion's message, so a failure names the object that was missing or
        // not clickable.
        Assert.True(target != null, path);
        Assert.True(EventSystem.HostClick(target), path);
        // One frame runs after each click, so its effects are in place for the next step.
        PlayerLoop.RunFrame();
    }

    // Unless the setting bar is open: the head looks down, which shows the expansion bar, whose unfold button opens
    // the setting bar.
    private static void OpenTheSettingBar()
    {
        // LockEntry can be found only while the setting bar is open, so finding it means there is
        // nothing to do.
        if (GameObject.Find(Bar + "LockEntry") != null)
        {
            return;
        }
        LauncherStart.RunCommand("head 90");
        LauncherStart.RunCommand("head 0");
        Click(Player + "UI/ExpansionBar/FoldUnfold/UnFold");
        Assert.NotNull(GameObject.Find(Bar + "LockEntry"));
    }

    [Fact]
    public void LocalVideoPlaysPausesAndSeeksAndIsOfferedFromWhereItWasLeft()
    {
        string video = Video("Trip.mp4", 600);
        PlayFromTheFileList(video);
        InTheCinema();
        Assert.Null(GameObject.Find(Home));
        // The 600 s read from the header is shown as "00:10:00".
        Assert.Equal(600f, Video().VideoDuration_s);
        Assert.Equal("00:10:00", VideoProgressbar.Instance.transform.Find("DurationTime").GetComponent<SolvodexUIText>().TextString);

        LauncherStart.RunCommand("key Space");
        // Space toggles pause; ten more frames leave the clock where it stopped.
        Assert.False(Video().IsPlaying);
        float paused = Video().CurrentPlayTime_s;
        LauncherStart.RunCommand("frames 10");
        Assert.Equal(paused, Video().CurrentPlayTime_s);
        LauncherStart.RunCommand("key Space");
        Assert.True(Video().IsPlaying);

        // Two steps of 15 s, sought a second after the last.
        LauncherStart.RunCommand("key RightArrow");
        LauncherStart.RunCommand("key RightArrow");
        // Each press moves 15 s, so the clock reaches at least 30 s once the seek has landed.
        Assert.True(Loop.RunUntil(() => Video().CurrentPlayTime_s >= 30));

        BackToTheLauncher();
        Assert.NotNull(GameObject.Find(Home));
        Assert.Null(GameObject.Find("CinemaViewCalibrator"));
        Assert.Equal("Trip", Record().Title);
        // The clock ran a little past 30 s before leaving, hence a range up to 40 s.
        Assert.InRange(Record().LastTime, 30f, 40f);

        PlayFromTheFileList(video);
        // "00:00:3" matches any saved time from 30 s to 39 s.
        Assert.StartsWith("Last watched at 00:00:3", ResumePrompt.YesNoData.title);
        EventSystem.HostClick(ResumePrompt.transform.Find("yes").gameObject);
        InTheCinema();
        // Playback resumes at the saved time; the upper bound allows about a second more of play.
        Assert.InRange(Video().CurrentPlayTime_s, 30f, 41f);
    }

    [Fact]
    public void TheEndOfAVideoOffersToPlayItAgainFromTheStart()
    {
        PlayFromTheFileList(Video("Clip.mp4", 2));
        InTheCinema();

        GameObject prompt = null;
        // The 2 s clip reaches its end within a few frames. The assignment inside the lambda keeps
        // the prompt for the check at the end.
        Assert.True(Loop.RunUntil(() => (prompt = GameObject.Find(Player + "UI/LoopConfirmWindow(Clone)")) != null));
        Assert.False(Video().IsPlaying);
        // The clock stops at the end, so it holds exactly the length read from the header.
        Assert.Equal(2f, Video().CurrentPlayTime_s);

        Click(Player + "UI/LoopConfirmWindow(Clone)/Loop");
        Assert.True(Loop.RunUntil(() => Video().IsPlaying));
        Assert.True(Video().CurrentPlayTime_s < 1);
        // Unity treats a destroyed object as false, so this checks the prompt was closed.
        Assert.False(prompt);
    }

    [Fact]
    public void LeavingInTheLastTenSecondsRecordsTenSecondsBeforeTheEndInPlaceOfTheOldRecord()
    {
        string video = Video("Song.mp4", 200);
        // An earlier record for "Song" at 30 s, which the resume prompt offers.
        XmlSerializer.SaveToXml(RecordPath, new List<VideoPlayItem> { new VideoPlayItem { Title = "Song", LastTime = 30, PlayMode = 0 } }, typeof(List<VideoPlayItem>));
        PlayFromTheFileList(video);
        EventSystem.HostClick(ResumePrompt.transform.Find("yes").gameObject);
        InTheCinema();
        Assert.InRange(Video().CurrentPlayTime_s, 30f, 35f);

        // 195 s lies within the last ten seconds of this 200 s video, so the saved time becomes
        // 200 - 10 = 190.
        LauncherStart.RunCommand("playcontrol seek 195");
        Assert.True(Loop.RunUntil(() => Video().CurrentPlayTime_s >= 195));
        BackToTheLauncher();

        // Record() accepts exactly one entry, so the old 30 s record was replaced, not kept
        // alongside the new one.
        VideoPlayItem record = Record();
        Assert.Equal("Song", record.Title);
        Assert.Equal(190f, record.LastTime);
    }

    [Fact]
    public void DevicePlayControlsAreAppliedInTheCinemaAndASeekBeforeItOnceTheVideoIsPrepared()
    {
        // Sent before any video is open. The seek must still be applied once the video below is
        // prepared.
        LauncherStart.RunCommand("playcontrol seek 42");
        LauncherStart.RunCommand("playcontrol freeze 0");
        // The number after the path is the play mode; the stereo test uses 4.
        LauncherStart.RunCommand("play " + Video("Show.mp4", 300) + " 0");
        InTheCinema();
        Assert.True(Loop.RunUntil(() => Video().CurrentPlayTime_s >= 42));
        Assert.False(ViewLockProcess.IsLocking);

        LauncherStart.RunCommand("playcontrol pause");
        Assert.False(Video().IsPlaying);
        LauncherStart.RunCommand("playcontrol freeze 1");
        Assert.True(ViewLockProcess.IsLocking);
        LauncherStart.RunCommand("playcontrol freeze 0");
        Assert.False(ViewLockProcess.IsLocking);
        LauncherStart.RunCommand("playcontrol token Ticket 7");
        // A token shows its text in the cinema's tip.
        Assert.Equal("Ticket 7", MonoBehaviourSingleton<CinemaTipsManager>.Instance.Tip.TextString);
        LauncherStart.RunCommand("playcontrol stop");
        // Stop returns the clock to 0 and leaves playback stopped.
        Assert.True(Loop.RunUntil(() => Video().CurrentPlayTime_s == 0));
        Assert.False(Video().IsPlaying);
    }

    [Fact]
    public void StereoFilmPlaysOnItsCurtainWithNoExceptionAndBackReturnsHome()
    {
        List<string> exceptions = new List<string>();
        // Only messages logged as exceptions are collected.
        Application.LogCallback onLog = (message, stackTrace, type) => { if (type == LogType.Exception) exceptions.Add(message); };
        Application.logMessageReceived += onLog;
        try
        {
            LauncherStart.RunCommand("play " + Video("Depth.mp4", 300) + " 4");
            InTheCinema();
            Assert.True(MonoBehaviourSingleton<CurtainManager>.Instance.transform.Find("3D").gameObject.activeSelf);
            BackToTheLauncher();
            Assert.Empty(exceptions);
        }
        finally
        {
            // The handler is removed even when an assertion fails, so it does not outlive the
            // test.
            Application.logMessageReceived -= onLog;
        }
    }

    [Fact]
    public void SettingBarLocksTheViewSwitchesTheLightAndMovesToAnotherSeat()
    {
        PlayFromTheFileList(Video("Hall.mp4", 300));
        InTheCinema();
        OpenTheSettingBar();

        Click(Bar + "LockEntry");
        Assert.True(ViewLockProcess.IsLocking);
        // While the view is locked the setting bar is closed, so LockEntry is not found.
        Assert.Null(GameObject.Find(Bar + "LockEntry"));
        // The exit button follows the head while the view is locked.
        Click("/ExitLockBtn");
        Assert.False(ViewLockProcess.IsLocking);

        OpenTheSettingBar();
        Click(Bar + "LightSwitch");
        Assert.True(Loop.RunUntil(() => !MonoBehaviourSingleton<SwitchLight>.Instance.IsLightOn));
        // GameObject.Find skips inactive objects, so the room is hidden while the light is off.
        Assert.Null(GameObject.Find("CinemaGeneralManager/CinemaRoom"));

        OpenTheSettingBar();
        Click(Bar + "SceneEntry");
        Click(Bar + "SceneEntry/SecondaryPage/VideoSceneSet#0/Cinema");
        // Choosing the Cinema scene switches the light back on.
        Assert.True(Loop.RunUntil(() => MonoBehaviourSingleton<SwitchLight>.Instance.IsLightOn));
        OpenTheSettingBar();
        Click(Bar + "SwitchSeatEntry");
        Click(Bar + "SwitchSeatEntry/SecondaryPage/VideoSeatSet#0/line_3");
        // Seat line_3 puts the UI root at the first seat position.
        Assert.True(Loop.RunUntil(() => GameObject.Find("/UI").transform.position == CinemaSeat.SeatPosition[0]));
    }

    [Fact]
    public void SettingBarChangesTheRatioAndThePlayModeAndTurnsAPanorama()
    {
        PlayFromTheFileList(Video("Dome.mp4", 300));
        InTheCinema();
        Transform curtain = MonoBehaviourSingleton<CurtainManager>.Instance.transform;
        Assert.True(curtain.Find("2D").gameObject.activeSelf);

        OpenTheSettingBar();
        Click(Bar + "SettingEntry");
        Click(Bar + "SettingEntry/SecondaryPage/VideoRatioSet#0/_4T3");
        // 4:3 keeps the height at 572 and makes the width 572 / 0.75 ≈ 762.67.
        Assert.Equal(new Vector2(572 / 0.75f, 572), curtain.Find("2D").GetComponent<RectTransform>().sizeDelta);

        OpenTheSettingBar();
        Click(Bar + "SettingEntry");
        Click(Bar + "SettingEntry/SecondaryPage/VideoCurtainModeSet#1/Pano_2D");
        // Pano_2D switches the adapter to 360 mode and swaps the 2D curtain for Pano2D.
        Assert.Equal(VideoPlayMode.VIDEO_PLAY_MODE_360, MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.CurrentPlayMode);
        Assert.True(curtain.Find("Pano2D").gameObject.activeSelf);
        Assert.False(curtain.Find("2D").gameObject.activeSelf);

        OpenTheSettingBar();
        Click(Bar + "RotateEntry");
        Click(Player + "UI/PanoRotateWindow(Clone)/LeftRotate");
        Click(Player + "UI/PanoRotateWindow(Clone)/LeftRotate");
        // Two clicks on LeftRotate count two rotation steps.
        Assert.Equal(2, MonoBehaviourSingleton<CurtainManager>.Instance.RotateNums);
        Click(Player + "UI/PanoRotateWindow(Clone)/Return");
        // An extra frame lets the closed window's destruction finish before it is looked up.
        PlayerLoop.RunFrame();
        Assert.Null(GameObject.Find(Player + "UI/PanoRotateWindow(Clone)"));
    }

    [Fact]
    public void SubtitleFilesBesideALocalVideoAreListedAndTheChosenOneIsShown()
    {
        string video = Video("Show.mp4", 300);
        LocalFile("Show.srt", Encoding.UTF8.GetBytes("1\n00:00:00,000 --> 00:05:00,000\nHello there\n"));
        // The empty Show.en.srt is still listed, while Show.txt is not.
        LocalFile("Show.en.srt", new byte[0]);
        LocalFile("Show.txt", new byte[0]);
        PlayFromTheFileList(video);
        InTheCinema();
        OpenTheSettingBar();
        Click(Bar + "SubtitleEntry");

        EnhancedScroller scroller = GameObject.Find(Bar + "SubtitleEntry/SecondaryPage/Scroller").GetComponent<EnhancedScroller>();
        Assert.True(Loop.RunUntil(() => scroller.GetComponentsInChildren<SubtitleShorthandItem>().Length == 2));
        // In ordinal order "Show.en.srt" comes before "Show.srt", because 'e' sorts before 's'.
        List<string> found = scroller.GetComponentsInChildren<SubtitleShorthandItem>().Select(c => c.SubtitleFullPath).OrderBy(p => p, StringComparer.Ordinal).ToList();
        string folder = Path.GetDirectoryName(video) + "/";
        Assert.Equal(new[] { folder + "Show.en.srt", folder + "Show.srt" }, found);
        // The list grows with its items: 14 + 78 * 2 = 170.
        Assert.Equal(14 + 78 * 2, scroller.GetComponent<RectTransform>().sizeDelta.y);

        EventSystem.HostClick(scroller.GetComponentsInChildren<SubtitleShorthandItem>().Single(c => c.SubtitleFullPath == folder + "Show.srt").gameObject);
        Text subtitle = GameObject.Find("CinemaGeneralManager/Subtitle").GetComponent<Text>();
        // The cue runs from 0 to 5 minutes, so its text shows while the clock is in that range.
        Assert.True(Loop.RunUntil(() => subtitle.text == "Hello there"));
    }

    [Fact]
    public void StreamedVideoFromTheVideoDetailsPlaysWithTheLengthOfTheServersFile()
    {
        // The window templates share a parent with the home window's PopTips.
        Transform templates = GameObject.Find(Home).GetComponent<HomeTypeWindow>().PopTips.transform.parent;
        GameObject details = LauncherApp.Instance.OpenPopupVideoInfo(templates.Find("VideoInfoWindow").gameObject, "http://m.api.vrvideo.example/rom/getMovieInfo?id=101");
        VideoInfoLayout layout = details.GetComponentInChildren<VideoInfoLayout>();
        Assert.True(Loop.RunUntil(() => layout.VideoTitle == "Film 01"));

        EventSystem.HostClick(details.transform.Find("VideoInfoLayout/PlayButton").gameObject);
        InTheCinema();
        // The media address comes from the details reply. Its 95 s is read over HTTP from the
        // served file's movie header.
        Assert.Equal("http://media.example/videos/film101.mp4", Video().MediaUrl);
        Assert.Equal(95f, Video().VideoDuration_s);
        Assert.IsType<OnlineVideoSettingBar>(MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.currentActiveSettingBar);
    }

    [Fact]
    public void PlayPressedWhileTheVideoDetailsReloadLeavesPlayWorkingOnceTheyArrive()
    {
        Transform templates = GameObject.Find(Home).GetComponent<HomeTypeWindow>().PopTips.transform.parent;
        string url = "http://m.api.vrvideo.example/rom/getMovieInfo?id=101";
        GameObject details = LauncherApp.Instance.OpenPopupVideoInfo(templates.Find("VideoInfoWindow").gameObject, url);
        VideoInfoLayout layout = details.GetComponentInChildren<VideoInfoLayout>();
        Assert.True(Loop.RunUntil(() => layout.VideoTitle == "Film 01"));

        // As a recommended film's poster reloads the window; the title is cleared so its return is seen.
        layout.VideoTitle = string.Empty;
        details.GetComponent<VideoInfoWindow>().RefreshInfoWindow(url);
        GameObject play = details.transform.Find("VideoInfoLayout/PlayButton").gameObject;
        // Pressed while the reload is still pending.
        EventSystem.HostClick(play);
        Assert.True(Loop.RunUntil(() => layout.VideoTitle == "Film 01"));
        // Once the details are back, a second press must still open the cinema.
        EventSystem.HostClick(play);
        InTheCinema();
    }

    [Fact]
    public void PictureSwitchedToPanoramaReopensAsOneAndBackReturnsToTheLauncher()
    {
        byte[] png = new byte[24];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 8, 0, 0, 0, 4, 0 }.CopyTo(png, 0);
        string picture = LocalFile("Hall.png", png);

        Assert.True(SceneLoader.Instance.LoadPicBrowser(picture));
        Assert.True(Loop.RunUntil(() => SceneLoader.Instance.State == SceneLoader.SceneState.PicBrowser));
        ExplorePicture explore = MonoBehaviourSingleton<ExplorePicture>.Instance;
        Assert.True(Loop.RunUntil(() => explore.picture.enabled));
        // The picture is first shown flat at 2048 × 1024.
        Assert.Equal(new Vector2(2048, 1024), explore.picture.GetComponent<RectTransform>().sizeDelta);
        Assert.False(explore.isPicturePanoed());

        // Looking down shows the browser's expansion bar, whose unfold button reveals the Pano
        // button.
        LauncherStart.RunCommand("head 90");
        Click("PicBrowser/LauncherApp/ExpansionBar/FoldSet/UnFold");
        Click("PicBrowser/LauncherApp/ExpansionBar/FoldSet/Pano");
        Assert.True(explore.isPicturePanoed());
        Assert.False(explore.picture.enabled);
        Assert.NotNull(GameObject.Find("PicBrowser/LauncherApp/ExpansionBar/FoldSet/2D"));

        LauncherStart.RunCommand("key Escape");
        Assert.True(Loop.RunUntil(() => SceneLoader.Instance.State == SceneLoader.SceneState.Main));
        // Escape returned to the main scene without asking the app to quit.
        Assert.False(PlayerLoop.quitRequested);
        Assert.Null(GameObject.Find("PicBrowser"));
        Assert.NotNull(GameObject.Find(Home));

        // The picture opens again as a panorama, so the choice was kept.
        Assert.True(SceneLoader.Instance.LoadPicBrowser(picture));
        Assert.True(Loop.RunUntil(() => SceneLoader.Instance.State == SceneLoader.SceneState.PicBrowser));
        explore = MonoBehaviourSingleton<ExplorePicture>.Instance;
        Assert.True(Loop.RunUntil(() => explore.isPicturePanoed()));
        Assert.False(explore.picture.enabled);
        // The panorama's skybox texture is as wide as the flat picture was.
        Assert.Equal(2048, explore.skybox.GetComponent<Renderer>().material.mainTexture.width);
    }
}
