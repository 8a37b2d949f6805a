// The launcher's start, cinema part: what the cinema and picture paths need from the main scene, and the host's part
// of the two engine scenes they load, "Cinema" and "PicBrowser": the engine stand-in builds a scene through the
// builder given for its name, as the scene file would hold its objects (those the code looks up, and the fields their
// components would hold). Host commands:
//   play FILE MODE  the device's media session asks the launcher to play FILE in play mode MODE (-1: the mode of its
//                   play record, else 0); a FILE with a play record first asks whether to resume
//   playcontrol C [V]  the device's media session sends a play control: stop, pause, seek S (seconds), freeze 1|0,
//                   usercontrol 1|0, token TEXT or prevactivity
//   head PITCH [YAW]  the head turns to PITCH degrees (90: straight down) and YAW
using System;
using System.IO;
using System.Runtime.InteropServices;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using solvodex;

public static partial class LauncherStart
{
    [DllImport("almevel_unity")]
    private static extern void StandIn_PlayVideo(string file, int mode, int type);

    [DllImport("almevel_unity")]
    private static extern void StandIn_PlayControl(string control, string value);

    static partial void BuildCinema(GameObject[] scene)
    {
        GameObject ui = scene[0];
        GameObject templates = scene[3];

        // The resume prompt that PlayMovie opens over the main scene when the video has a play record.
        GameObject resume = YesNoTemplate(templates, "ResumeChoice", 448);

        // The play handler: the device's play controls and every start of the cinema go through it.
        Child(ui, "VideoPlayHandler").AddComponent<VideoPlayHandler>().ResumeChoice = resume;
        // The video database, which the cinema's TypeController and the picture browser's ExplorePicture both use. The
        // installer's part: the database with its one table exists before the launcher runs.
        Child(ui, "ReadDataBase").AddComponent<ReadDataBase>();
        string database = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "SolvodexPlayer", "userdata", "Database");
        Directory.CreateDirectory(database);
        using (SQLite.SQLiteConnection connection = new SQLite.SQLiteConnection(Path.Combine(database, "videoinfo.db")))
        {
            connection.Execute("create table if not exists videos (path varchar primary key not null, mode integer, encrypted integer)");
        }

        // The cinema's templates: the panorama's rotation window and the prompt at the end of a video.
        Font font = Resources.Load("font/SourceHanSansCN-Regular") as Font;
        GameObject rotate = Panel(templates, "PanoRotateWindow", 600, 400);
        rotate.AddComponent<SolvodexUIRawImage>();
        Panel(rotate, "flag", 100, 100);
        foreach (string name in new string[] { "Recenter", "LeftRotate", "RightRotate", "Return" })
        {
            StoreSlate<SolvodexUISimpleButton>(rotate, name, 120, 60, font);
        }
        GameObject loop = Panel(templates, "LoopConfirmWindow", 600, 400);
        StoreSlate<SolvodexUISimpleButton>(loop, "Loop", 200, 80, font);
        StoreSlate<SolvodexUISimpleButton>(loop, "Exit", 200, 80, font);
        StoreSlate<SolvodexUIText>(loop, "CountDown", 400, 60, font);
        loop.AddComponent<CinemaConfirmWindow>();

        SceneManager.HostSetBuilder("Cinema", () => BuildCinemaScene(templates));
        SceneManager.HostSetBuilder("PicBrowser", BuildPicBrowserScene);
    }

    // The scene's canvas, as the main scene's LauncherApp: in front of the eye, drawn for the eye camera, raycast from
    // the eye or the controller.
    private static GameObject SceneLauncherApp(GameObject root)
    {
        GameObject eye = GameObject.Find("UI/SolvodexCameraRig/TrackingSpace/CenterEyeAnchor");
        GameObject launcher = Panel(root, "LauncherApp", 1920, 1080);
        launcher.transform.localPosition = new Vector3(0, 0, 1000);
        launcher.AddComponent<Canvas>().worldCamera = eye.GetComponent<Camera>();
        launcher.AddComponent<SolvodexUIRaycaster>().RayEmitter = eye;
        launcher.AddComponent<garvovel.GarvovelPointerGraphicRaycaster>();
        launcher.AddComponent<SolvodexUISlateBatch>();
        return launcher;
    }

    private static GameObject[] BuildCinemaScene(GameObject templates)
    {
        Font font = Resources.Load("font/SourceHanSansCN-Regular") as Font;
        GameObject calibrator = new GameObject("CinemaViewCalibrator");
        GameObject general = new GameObject("CinemaGeneralManager");
        GameObject screen = new GameObject("Screen");
        GameObject[] roots = { calibrator, general, screen };
        foreach (GameObject root in roots)
        {
            root.SetActive(false);
        }
        calibrator.AddComponent<VRViewCalibrator>();
        GameObject menu = Panel(SceneLauncherApp(calibrator), "MenuLayer", 1920, 1080);

        // The player, its overlay and the three setting bars (local files, online videos, panoramas).
        GameObject movie = Panel(menu, "MoviePlayer", 1920, 1080);
        Child(movie, "VideoPlayer").AddComponent<VideoPlayer>();
        GameObject overlay = Panel(movie, "UI", 1920, 1080);
        StoreSlate<SolvodexUISimpleButton>(overlay, "Title", 400, 60, font).gameObject.SetActive(false);
        foreach (string path in new string[] { "FastStep/FastForward", "FastStep/FastBackward", "LockPlayPause/Play", "LockPlayPause/Pause" })
        {
            StoreSlate<SolvodexUISimpleButton>(overlay, path, 120, 120, font).gameObject.SetActive(false);
        }
        StoreSlate<SolvodexUIText>(overlay, "FastStep/StepTime", 300, 60, font).gameObject.SetActive(false);
        GameObject bar = Panel(overlay, "ExpansionBar", 600, 120);
        foreach (string path in new string[] { "FoldUnfold/Fold", "FoldUnfold/UnFold", "ReturnBtn", "Recenterbtn", "ExitLockBtn" })
        {
            StoreSlate<SolvodexUISimpleButton>(bar, path, 120, 120, font);
        }
        foreach (string path in new string[] { "FoldUnfold", "FoldUnfold/Fold", "ReturnBtn", "Recenterbtn", "ExitLockBtn" })
        {
            bar.transform.Find(path).gameObject.SetActive(false);
        }
        bar.transform.Find("ExitLockBtn").gameObject.AddComponent<Canvas>();
        bar.AddComponent<VideoExpansionBar>();
        GameObject settingBar = Panel(overlay, "SettingBar", 1600, 400);
        settingBar.SetActive(false);
        CinemaSettingBar<LocalVideoSettingBar>(settingBar, "Local", font, "RotateEntry", "SubtitleEntry");
        CinemaSettingBar<OnlineVideoSettingBar>(settingBar, "Online", font, "UDVideo", "HDSDVideo");
        CinemaSettingBar<PanoVideoSettingBar>(settingBar, "Pano", font, "UDVideo", "HDSDVideo");
        VideoUIManager overlayManager = overlay.AddComponent<VideoUIManager>();
        overlayManager.UseExpansionBar = true;
        overlayManager.VolumeWindowPrefab = templates.transform.Find("VolumeWindow").gameObject;
        overlayManager.PanoRotateWindowPrefab = templates.transform.Find("PanoRotateWindow").gameObject;
        overlayManager.LoopConfirmWindowPrefab = templates.transform.Find("LoopConfirmWindow").gameObject;

        // The seat rows' wall buttons, and the seats of the cinema room, dark and lit.
        GameObject seats = Panel(movie, "SwitchSeat", 1200, 200);
        foreach (string line in new string[] { "line_3", "line_5", "line_7" })
        {
            StoreSlate<SolvodexUISimpleButton>(seats, line, 300, 120, font);
        }
        GameObject room = Child(general, "CinemaRoom");
        SwitchSeat switchSeat = seats.AddComponent<SwitchSeat>();
        switchSeat.Seats_Dark = new GameObject[3];
        switchSeat.Seats_Bright = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            switchSeat.Seats_Dark[i] = Child(room, "Cinema_Dark/Seat#" + i);
            switchSeat.Seats_Bright[i] = Child(room, "Cinema_Bright/Seat#" + i);
        }
        movie.AddComponent<PlayerController>();
        movie.AddComponent<MediaPlayerAdapter>();
        movie.AddComponent<TypeController>().Menulayer = menu;

        // The recommendations beside the screen, with the video details they open and its resume prompt.
        GameObject recommend = Panel(menu, "Recommend", 1600, 400);
        for (int i = 1; i <= 4; i++)
        {
            StoreSlate<Poster>(recommend, "Poster#" + i, 280, 400, font);
        }
        GameObject details = UnityEngine.Object.Instantiate(templates.transform.Find("VideoInfoWindow").gameObject, recommend.transform, false);
        details.name = "VideoInfoWindow";
        YesNoTemplate(details, "PopupYesNo", 448);
        details.SetActive(false);
        recommend.AddComponent<VideoRecommendWindow_Cinema>();

        // The room around the screen, and the managers of its light, tips, cursor and subtitles.
        CinemaObjSwitchManager rooms = general.AddComponent<CinemaObjSwitchManager>();
        rooms.CinemaRoom = room;
        rooms.Cinema_Dark = room.transform.Find("Cinema_Dark").gameObject;
        rooms.Cinema_Bright = room.transform.Find("Cinema_Bright").gameObject;
        rooms.BedRoom = Child(general, "BedRoom");
        rooms.Seascape = Child(general, "Seascape");
        rooms.Seascape.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Skybox/Cubemap"));
        general.AddComponent<SwitchLight>();
        CinemaAmbientLightManager light = general.AddComponent<CinemaAmbientLightManager>();
        light.AdjustBrightnesssDuration = 1f;
        light.SwitchLightDuration = 1f;
        light.TemporaryTurnOffLightDuration = 0.5f;
        general.AddComponent<CinemaTipsManager>().Tip = StoreSlate<SolvodexUIText>(general, "Tip", 600, 60, font);
        general.transform.Find("Tip").gameObject.AddComponent<Canvas>();
        general.transform.Find("Tip").gameObject.SetActive(false);
        general.AddComponent<CursorManager>();
        general.AddComponent<CinemaStandaloneLauncher>();
        general.AddComponent<CinemaMessageManager>();
        GameObject subtitles = Panel(general, "Subtitle", 1200, 100);
        subtitles.AddComponent<Text>().enabled = false;
        subtitles.AddComponent<SubtitleParser>();

        // The screen: one curtain for each layout of the picture (flat, stereo, half and whole sphere, fish eye).
        screen.AddComponent<Canvas>();
        screen.AddComponent<ViewLockProcess>();
        screen.AddComponent<LoadingAnimationManager>();
        // The screen's frame, behind the curtains and shown in every mode: the view lock sets the z-test through it.
        Panel(screen, "Frame", 1016, 572).AddComponent<Image>();
        GameObject curtain = Panel(screen, "Curtain", 1016, 572);
        Panel(curtain, "2D", 1016, 572).AddComponent<RawImage>();
        foreach (string stereo in new string[] { "3D", "1803D", "Pano3D", "FishEye3D" })
        {
            Panel(curtain, stereo, 1016, 572);
        }
        foreach (string path in new string[] { "3D/LeftEye", "3D/RightEye", "1802D", "1803D/Left", "1803D/Right", "Pano2D", "Pano3D/Left", "Pano3D/Right", "FishEye2D", "FishEye3D/Left", "FishEye3D/Right" })
        {
            Panel(curtain, path, 1016, 572).AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
        }
        StoreSlate<SolvodexUISimpleButton>(curtain, "Loading", 200, 200, font).gameObject.SetActive(false);
        CurtainManager curtains = curtain.AddComponent<CurtainManager>();
        curtains.SeaScapeSkyboxs = new Cubemap[] { new Cubemap(), new Cubemap(), new Cubemap() };
        curtains.SeascapeScene = rooms.Seascape.GetComponent<MeshRenderer>();
        curtains.defaultCurtainBg = new Texture2D(2, 2);
        return roots;
    }

    // A setting bar with its entries: the function entries (play, pause, lock, light), the fold entries whose pages
    // hold the choices (seat, screen size, room, brightness and volume, ratio, play mode and clarity), the progress
    // bar, and the entries of its own kind.
    private static void CinemaSettingBar<T>(GameObject settingBar, string name, Font font, params string[] own) where T : VideoSettingBar
    {
        GameObject bar = Panel(settingBar, name, 1600, 400);
        foreach (string entry in new string[] { "Play", "Pause", "LockEntry", "LightSwitch" })
        {
            StoreSlate<SolvodexUISimpleButton>(bar, entry, 120, 120, font);
        }
        foreach (string entry in own)
        {
            StoreSlate<SolvodexUISimpleButton>(bar, entry, 120, 120, font);
        }
        bar.transform.Find("Play").gameObject.SetActive(false);
        CinemaSetBtns<VideoSeatSet>(bar, "SwitchSeatEntry", font, "line_3", "line_5", "line_7");
        CinemaSetBtns<VideoSizeSet>(bar, "SwitchSizeEntry", font, "Large", "Medium", "Small");
        CinemaSetBtns<VideoSceneSet>(bar, "SceneEntry", font, "Cinema", "BedRoom", "Seascape", "LightSwitch");
        CinemaSetBtns<VideoRatioSet>(bar, "SettingEntry", font, "Default", "_4T3", "_16T9");
        CinemaSetBtns<VideoCurtainModeSet>(bar, "SettingEntry", font, "Normal_2D", "Normal_3D_TB", "Normal_3D_LR", "Pano_2D", "Pano_3D_TB", "Pano_3D_LR",
            "Hemi_2D", "Hemi_3D_TB", "Hemi_3D_LR", "FishEye_2D", "FishEye_3D_TB", "FishEye_3D_LR");
        CinemaSetBtns<VideoClaritySet>(bar, "SettingEntry", font, "SD", "HD", "UD");
        string[] steps = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" };
        CinemaSetBtns<CinemaBrightVolumeSetBtns>(bar, "VolumeBrightEntry", font, steps).WindowType = CinemaWindowType.Brightness;
        CinemaSetBtns<CinemaBrightVolumeSetBtns>(bar, "VolumeBrightEntry", font, steps).WindowType = CinemaWindowType.Volume;
        VideoProgressbar progress = StoreSlate<VideoProgressbar>(bar, "Progressbar", 1400, 20, font);
        StoreSlate<SolvodexUIText>(progress.gameObject, "PointTime", 120, 40, font).gameObject.SetActive(false);
        StoreSlate<SolvodexUIText>(progress.gameObject, "CurrentTime", 120, 40, font);
        StoreSlate<SolvodexUIText>(progress.gameObject, "DurationTime", 120, 40, font);
        if (bar.transform.Find("SubtitleEntry") != null)
        {
            GameObject page = Child(bar, "SubtitleEntry/SecondaryPage");
            page.SetActive(false);
            EnhancedScroller scroller = StoreScroller(page, 238, 404, EnhancedScroller.ScrollDirectionEnum.Vertical);
            GiveFont(scroller.gameObject.AddComponent<SolvodexUISpriteButton>(), font, 24);
            SubtitleBrowser browser = page.AddComponent<SubtitleBrowser>();
            browser.myScroller = scroller;
            browser.SubtitleItemObj = StoreSlate<SubtitleShorthandItem>(page, "SubtitleItem", 238, 78, font);
            browser.SubtitleItemObj.gameObject.SetActive(false);
            browser.SubtitleDetailItem = StoreSlate<SolvodexUISpriteButton>(page, "SubtitleDetail", 238, 78, font);
            browser.SubtitleDetailItem.gameObject.SetActive(false);
        }
        bar.AddComponent<T>();
    }

    // A group of choices in the secondary page of a fold entry of the bar (made when the entry is not there yet).
    private static T CinemaSetBtns<T>(GameObject bar, string entry, Font font, params string[] buttons) where T : MonoBehaviour
    {
        if (bar.transform.Find(entry) == null)
        {
            StoreSlate<SolvodexUISimpleButton>(bar, entry, 120, 120, font);
            Panel(bar, entry + "/SecondaryPage", 600, 200).SetActive(false);
        }
        GameObject group = Panel(bar.transform.Find(entry + "/SecondaryPage").gameObject, typeof(T).Name + "#" + bar.transform.Find(entry + "/SecondaryPage").childCount, 600, 100);
        foreach (string button in buttons)
        {
            StoreSlate<SolvodexUISimpleButton>(group, button, 100, 80, font);
        }
        return group.AddComponent<T>();
    }

    // The picture browser: the picture on a flat screen or around the viewer, and its expansion bar.
    private static GameObject[] BuildPicBrowserScene()
    {
        Font font = Resources.Load("font/SourceHanSansCN-Regular") as Font;
        GameObject root = new GameObject("PicBrowser");
        root.SetActive(false);
        root.AddComponent<PicBrowser>();
        GameObject launcher = SceneLauncherApp(root);
        GameObject window = Panel(launcher, "PictureWindow", 1050, 500);
        ExplorePicture explore = window.AddComponent<ExplorePicture>();
        explore.picture = Panel(window, "Picture", 1050, 500).AddComponent<RawImage>();
        explore.skybox = Child(root, "Skybox");
        explore.skybox.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Skybox/Panoramic"));
        explore.cinemaTex = new Texture2D(2, 2);
        GameObject bar = Panel(launcher, "ExpansionBar", 600, 120);
        GameObject foldSet = Panel(bar, "FoldSet", 600, 120);
        PictureExpansionBar expansion = bar.AddComponent<PictureExpansionBar>();
        expansion.ExpansionBar = bar.transform;
        expansion.foldSet = foldSet;
        expansion.foldButton = StoreSlate<SolvodexUISimpleButton>(foldSet, "Fold", 120, 120, font).gameObject;
        expansion.unfoldButton = StoreSlate<SolvodexUISimpleButton>(foldSet, "UnFold", 120, 120, font).gameObject;
        expansion.isPanoedButton = StoreSlate<SolvodexUISimpleButton>(foldSet, "Pano", 120, 120, font).gameObject;
        expansion.is2DButton = StoreSlate<SolvodexUISimpleButton>(foldSet, "2D", 120, 120, font).gameObject;
        foreach (GameObject hidden in new GameObject[] { foldSet, expansion.foldButton, expansion.isPanoedButton, expansion.is2DButton })
        {
            hidden.SetActive(false);
        }
        return new GameObject[] { root };
    }

    static partial void RunCinemaCommand(string command, string argument, ref bool handled)
    {
        if (command == "playcontrol")
        {
            handled = true;
            string[] values = argument.Split(new char[] { ' ' }, 2);
            StandIn_PlayControl(values[0], values.Length > 1 ? values[1] : "");
            RunFrames(1);
            return;
        }
        if (command == "head")
        {
            handled = true;
            string[] angles = argument.Split(' ');
            float pitch, yaw = 0;
            if (!float.TryParse(angles[0], out pitch) || (angles.Length > 1 && !float.TryParse(angles[1], out yaw)))
            {
                Console.Out.WriteLine("usage: head PITCH [YAW]");
                return;
            }
            GameObject.Find("UI/SolvodexCameraRig/TrackingSpace/CenterEyeAnchor").transform.localRotation = Quaternion.Euler(pitch, yaw, 0);
            RunFrames(1);
            return;
        }
        if (command != "play")
        {
            return;
        }
        handled = true;
        int split = argument.LastIndexOf(' ');
        int mode;
        if (split < 0 || !int.TryParse(argument.Substring(split + 1), out mode))
        {
            Console.Out.WriteLine("usage: play FILE MODE");
            return;
        }
        // Type 0: a request to play, not a play-control one (type 1 skips the resume prompt).
        StandIn_PlayVideo(argument.Substring(0, split), mode, 0);
        RunFrames(1);
    }
}
