/*
 * Sets up video playback from values stored in PlayerPrefs. AnalyzePlayerPrefs reads the play
 * mode, scene choice, source URLs, title and resume time. It pushes flags into MediaPlayerAdapter,
 * picks the cinema scene and sizes the title, then starts VideoPlayer and shows a loading
 * animation if the player is not ready yet. The adapter calls come before SetRenderScene, which
 * reads the adapter's OverviewType and current setting bar. SetMovieMode is also called on its own
 * by the curtain-mode buttons to reconfigure the adapter for a new mode.
 */
using UnityEngine;
using solvodex;

public class TypeController : MonoBehaviourSingleton<TypeController>
{
    public GameObject Menulayer;

    private SolvodexUISimpleButton Title;
    /// <summary>
    /// Both properties fetch the singleton again on every access and cache nothing.
    /// </summary>
    private MediaPlayerAdapter _Adapter { get { return MonoBehaviourSingleton<MediaPlayerAdapter>.Instance; } }
    private PlayerController _PlayController { get { return MonoBehaviourSingleton<PlayerController>.Instance; } }

    private RectTransform _titleRect;
    /// <summary>
    /// Looked up once under PlayerController's "UI/Title" and cached. Unity's null check also
    /// treats a destroyed object as null, so the path is then searched again.
    /// </summary>
    private RectTransform titleRect
    {
        get
        {
            if (_titleRect == null)
            {
                _titleRect = _PlayController.transform.Find("UI/Title").GetComponent<RectTransform>();
            }
            return _titleRect;
        }
    }

    /// <summary>
    /// the device calibrator script in the scene only used to track the device's rotation ,not include its position
    /// </summary>
    public void SetViewCaliRayEmitter(Transform rayEmitter)
    {
        // Searches Menulayer and its parents. If no calibrator is found, nothing changes.
        VRViewCalibrator viewCaliScript = Menulayer.GetComponentInParent<VRViewCalibrator>();
        if (null != viewCaliScript)
        {
            viewCaliScript.ViewReference = rayEmitter;
        }
    }

    public void AnalyzePlayerPrefs()
    {
		// PlayerPrefs.GetInt returns 0 for a missing key, so a missing PlayMode becomes enum value
		// 0 and a missing renderScene selects the bedroom.
		VideoPlayMode videoPlayMode =  (VideoPlayMode)PlayerPrefs.GetInt("PlayMode");
		int render = PlayerPrefs.GetInt("renderScene");
        _Adapter.SetLocalVideoFlag(PlayerPrefs.GetString("SDSource"));
		_Adapter.UpdateVideoTypeFlag(videoPlayMode);
        _Adapter.InitSettingBarStyle();
        _Adapter.SetClarityFlag();
        SetRenderScene(render);
		SetMovieMode(videoPlayMode);
        SetMovieTitle();
        _Adapter.LockDefaultBtn();

        // Starts only after flags, scene and title are set. It plays the highest available source
        // at the stored resume time.
        MonoBehaviourSingleton<VideoPlayer>.Instance.Play(GetPlayUrl(), GetPlayTime());
		_Adapter.SetInitLock();

        // Checked right after Play. If the player is not ready yet, the loading animation shows
        // with cause _Not_Prepared.
        if (!MonoBehaviourSingleton<VideoPlayer>.Instance.IsReady)
        {
            MonoBehaviourSingleton<LoadingAnimationManager>.Instance.StartLoadingAnimation(LoadingCause._Not_Prepared);
        }
    }

    public void SetMovieMode(VideoPlayMode mode)
    {
        // update flag
        _Adapter.UpdateVideoTypeFlag(mode);
        // Player in Appropriate positon
        _Adapter.SetPlayerCurtain();
        // switch cinema
        _Adapter.AdjustCinemaScene();
        // adjust initial seat
        _Adapter.AdjustSeatState();
        // adjuestment settingbar ui style and update the whatsnext and more 
        _Adapter.AdjustSettingBarStyle();
        // For local videos the stored VideoFile path and the mode as an int are passed to
        // ReadDataBase.
        if (_Adapter.IsLocalVideo)
        { // startup the local video and adjustment
            MonoBehaviourSingleton<ReadDataBase>.Instance.setMode(PlayerPrefs.GetString("VideoFile"),(int)mode);
        }
        MonoBehaviourSingleton<VideoUIManager>.Instance.InitUIPosition();
    }

    private void SetSubtitleBtn()
    {
        Debug.Log("Enter set the subtitle btn");
        SolvodexUISimpleButton subtitleBtn = GameObject.Find("CinemaViewCalibrator").transform.Find("LauncherApp/MenuLayer/MoviePlayer/PlayController/Settingbar/SubtitleEntry").GetComponent<SolvodexUISimpleButton>();
        string videoAddress = PlayerPrefs.GetString("SDSource");
        if (string.IsNullOrEmpty(videoAddress) || !videoAddress.StartsWith("file://"))
        {
            subtitleBtn.SetInteractible(false);
        }
        else
        {
            subtitleBtn.SetInteractible(true);
        }
    }

    private string GetPlayUrl()
    {
        // Each later non-empty key overrides the earlier one, so UD beats HD beats SD. With SD and
        // HD set and UD empty, the HD URL is returned. If all are empty, the result is empty.
        string url = string.Empty;
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("SDSource")))
        {
            url = PlayerPrefs.GetString("SDSource");
        }
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("HDSource")))
        {
            url = PlayerPrefs.GetString("HDSource");
        }
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("UDSource")))
        {
            url = PlayerPrefs.GetString("UDSource");
        }
        return url;
    }

    private float GetPlayTime()
    {
        float time = PlayerPrefs.GetFloat("LastTime");
        // A missing key reads as 0, and a stored -1 is also treated as playing from the start.
        time = time == -1 ? 0 : time;
        return time;
    }

    private void SetMovieTitle()
    {
        Title = _PlayController.transform.Find("UI/Title").GetComponent<SolvodexUISimpleButton>();
        Title.LabelText = PlayerPrefs.GetString("Title");
        float lenghth = StringFormat.GetTextLength(Title.label);
        float curLength = titleRect.sizeDelta.x;
        // The width grows to text length plus 10 but never shrinks. Text 200 on a 150-wide rect
        // gives 210, while a 300-wide rect stays 300.
        lenghth = curLength > lenghth + 10 ? curLength : lenghth + 10;
        float height = titleRect.sizeDelta.y;
        titleRect.sizeDelta = new Vector2(lenghth, height);
    }

    private void SetRenderScene(int render)
    {
        // Only the Normal overview type changes scenes. Values outside 0 to 2 fall through and
        // leave the scene as is.
        if(MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.OverviewType == VideoOverviewType.Normal)
        {
            // Bedroom Exhibiton  : 0 
            // Cinema Exhibiton   : 1 
            // MiniCinema         : 2 
            switch (render)
            {
                case 0:
                    switchSeatEntry.SetInteractible(false);
                    MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.SwitchToBedRoom();
                    MonoBehaviourSingleton<SwitchLight>.Instance.IsLightOn = true;
                    break;
                case 1:
                    // A VIP user in case 1 gets the seascape, and the light flag is not set on
                    // that path.
                    if (MonoBehaviourSingleton<CinemaStandaloneLauncher>.Instance.IsVip)
                    {
                        MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.SwitchToSeascape(false);
                    }
                    else
                    {
                        MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.SwitchToCinema();
                        MonoBehaviourSingleton<SwitchLight>.Instance.IsLightOn = true;
                    }
                    break;
                case 2:
                    MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.SwitchToCinema();
                    MonoBehaviourSingleton<SwitchLight>.Instance.IsLightOn = true;
                    break;
            }
        }
    }

    private SolvodexUISimpleButton switchSeatEntry
    {
        get
        {
            // Searched again through the adapter's current setting bar on every access. Returns
            // null when that bar has no "SwitchSeatEntry" child.
            var tf = MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.currentActiveSettingBar.transform.Find("SwitchSeatEntry");
            if(null == tf)
            {
                return null;
            }
            return tf.GetComponent<SolvodexUISimpleButton>();
        }
    }
}
