/*
 * Turns touch gestures, the space key and double clicks into playback actions, namely 15-second
 * seek steps, 10-point volume steps and pause/resume toggles, each with matching UI feedback. It
 * also posts a prepared message when the video player becomes ready, locks the view with a
 * back-key release, exits or unloads the player scene, and stores a per-title resume position in
 * an XML record when destroyed. SetPauseResume does nothing until Start has cached the setting
 * bars. The double-click and raycaster handlers are added in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.IO;
using solvodex;

public class PlayerController : MonoBehaviourSingleton<PlayerController>
{
    public static bool isPrevActivity = false;

    private VideoSettingBar[] settingbars;
    private bool _isLocking = false;
    /// <summary>
    /// currentTime and startSeekTime are -1 when no seek step is pending. Otherwise they hold the
    /// accumulated target and the play time at which the stepping began.
    /// </summary>
    private float currentTime = -1;
    private float startSeekTime = -1;

    void OnEnable()
    {
        MonoBehaviourSingleton<InputAdaptor>.Instance.OnDoubleClick += doubleClickHandler;
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.UPDATE_CURRENT_RAYCASTER, onCalibrationEnd);
    }

    private void Start()
    {
        // Inactive bars are included so that every bar's play/pause button stays in sync, not only
        // the visible one.
        settingbars = transform.GetComponentsInChildren<VideoSettingBar>(true);
        VideoPlayer.Instance._OnPrepared += () =>
        {
            PlayPreparedMessage message = new PlayPreparedMessage();
            message.messageID = MessageType.MEDIA_PLAY_PREPARED;
            GUIMessageCenter.GetInstance().PostGUIMessage(message);
        };
    }

    private void Update()
    {
        if (InputAdaptor.TouchGestureRight)
        {
            FastStep15s(true);
        }
        else if (InputAdaptor.TouchGestureLeft)
        {
            FastStep15s(false);
        }
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Passing IsPlaying makes this a toggle: a playing video pauses and a paused one
            // resumes.
            SetPauseResume(MonoBehaviourSingleton<VideoPlayer>.Instance.IsPlaying);
            MonoBehaviourSingleton<VideoUIManager>.Instance.ShowPausePlayUI();
        }
        if (InputAdaptor.TouchGestureUp)
        {
            AdjustVolume(true);
        }
        if (InputAdaptor.TouchGestureDown)
        {
            AdjustVolume(false);
        }
    }

    private void AdjustVolume(bool up)
    {
        int volume = MonoBehaviourSingleton<VideoPlayer>.Instance.GetAudioVolume();
        if (up)
        {
            volume += 10;
        }
        else
        {
            volume -= 10;
        }
        // Example: a volume of 95 stepped up becomes 105 and is clamped to 100.
        volume = Mathf.Clamp(volume, 0, 100);
        MonoBehaviourSingleton<VideoPlayer>.Instance.SetAudioVolume(volume);
        MonoBehaviourSingleton<VideoUIManager>.Instance.TryShowVolumeWindow().updateVolumeImage(volume);
        CinemaBrightVolumeSetBtns.Instance_volume.UpdateBtnState(volume);
    }

    private bool HasConfirmedUnLoadCinemaScene()
    {
        // A second request while the tip is still visible counts as confirmation. Otherwise the
        // tip is shown and false is returned.
        if (MonoBehaviourSingleton<CinemaTipsManager>.Instance.Tip.gameObject.activeSelf)
        {
            return true;
        }
        else
        {
            MonoBehaviourSingleton<CinemaTipsManager>.Instance.ShowTips(LocalStrings.Instance().Get(51434), 3000);
            return false;
        }
    }

    public void SetPauseResume(bool pause)
    {
        // Until Start has cached the bars, the call does nothing at all, not even the pause
        // itself.
        if (settingbars == null)
        {
            return;
        }
        MonoBehaviourSingleton<VideoPlayer>.Instance.ShouldPause = pause;
        foreach (VideoSettingBar bar in settingbars)
        {
            bar.SwitchPlayPauseBtn(pause);
        }
        if (pause)
        {
            MonoBehaviourSingleton<VideoPlayer>.Instance.Pause();
            // Outside the seascape scene, the ambient light brightens while paused and dims again
            // on resume.
            if (!MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.IsSeascape)
            {
                MonoBehaviourSingleton<CinemaAmbientLightManager>.Instance.StartIncreaseBrightness();
            }
        }
        else
        {
            MonoBehaviourSingleton<VideoPlayer>.Instance.Resume();
            if (!MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance.IsSeascape)
            {
                MonoBehaviourSingleton<CinemaAmbientLightManager>.Instance.StartDecreaseBrightness();
            }
        }
    }

    public void SavePlayTime()
    {
        // With a zero duration there is nothing to save.
        if(MonoBehaviourSingleton<VideoPlayer>.Instance.VideoDuration_s == 0)
        {
            return;
        }
        // The on-screen title is the key that identifies a record.
        string title = transform.Find("UI/Title").GetComponent<SolvodexUISimpleButton>().LabelText;
        List<VideoPlayItem> playItemList = new List<VideoPlayItem>();

        string path = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, "VideoPlayRecord.xml");
        if (File.Exists(path))
        {
            playItemList = XmlSerializer.LoadFromXml(path, typeof(List<VideoPlayItem>)) as List<VideoPlayItem>;
        }

        // Existing entries with this title are removed so the fresh record replaces them, added at
        // the end of the list.
        for (int i = 0; i < playItemList.Count; i++)
        {
            if (playItemList[i].Title == title)
            {
                playItemList.RemoveAt(i);
            }
        }

        VideoPlayItem video = new VideoPlayItem();
        video.Title = title;
        //If the remaining playtime is larger than 10s, seek the current playtime, else seek the movie's end.  
        float lastTime = MonoBehaviourSingleton<VideoPlayer>.Instance.VideoDuration_s - MonoBehaviourSingleton<VideoPlayer>.Instance.CurrentPlayTime_s >= 10 ? MonoBehaviourSingleton<VideoPlayer>.Instance.CurrentPlayTime_s : MonoBehaviourSingleton<VideoPlayer>.Instance.VideoDuration_s - 10;
        // Example: a 3600 s video stopped at 3595 s has 5 s left, so 3590 is stored; stopped at
        // 100 s, 100 is stored.
        video.LastTime = lastTime;
        video.PlayMode = (int)MonoBehaviourSingleton<MediaPlayerAdapter>.Instance.CurrentPlayMode;
        playItemList.Add(video);
        XmlSerializer.SaveToXml(path, playItemList, typeof(List<VideoPlayItem>));
    }

    private void FastStep15s(bool forward)
    {
        if (MonoBehaviourSingleton<VideoPlayer>.Instance.IsSeeking)
        {
            return;
        }
        // The first step of a burst starts from the real play time, and later steps build on the
        // pending target.
        if (currentTime == -1)
        {
            currentTime = MonoBehaviourSingleton<VideoPlayer>.Instance.CurrentPlayTime_s;
            startSeekTime = currentTime;
        }
        float targetSeekTime = forward ? currentTime + 15 : currentTime - 15;
        // The clamp keeps the target between 0 and half a second before the end.
        targetSeekTime = Mathf.Clamp(targetSeekTime, 0, MonoBehaviourSingleton<VideoPlayer>.Instance.VideoDuration_s - 0.5f);
        // Restarting the 1 s realtime wait means only the last target of a quick burst is sought.
        // Example: at 100 s, two right swipes give targets of 115 and then 130, and a single seek
        // to 130 follows one second after the last swipe, with the window showing 30.
        StopAllCoroutines();
        StartCoroutine(WaitTimesToSeekTime(1.0f, targetSeekTime));

        // Direction is judged against the real play time, not against the previous target.
        bool direction = targetSeekTime - MonoBehaviourSingleton<VideoPlayer>.Instance.CurrentPlayTime_s > 0 ? true : false;
        MonoBehaviourSingleton<VideoUIManager>.Instance.SwitchFastStepWindow(direction, targetSeekTime, Mathf.Abs(Mathf.RoundToInt(targetSeekTime - startSeekTime)));
        currentTime = targetSeekTime;
    }

    private IEnumerator WaitTimesToSeekTime(float waitTime, float targetSeekTime)
    {
        yield return new WaitForSecondsRealtime(waitTime);
        MonoBehaviourSingleton<VideoPlayer>.Instance.Seek(targetSeekTime);
        // Clearing the markers ends the burst, so the next step starts from the new play time.
        currentTime = -1;
        startSeekTime = -1;
    }

    public void VideoPlayStop()
    {
        SetPauseResume(true);
        MonoBehaviourSingleton<VideoPlayer>.Instance.Seek(0);
    }

    public void VideoPlaySeek(float time)
    {
        MonoBehaviourSingleton<VideoPlayer>.Instance.Seek(time);
    }

    public bool PlayerFreeze(bool freezeFlag)
    {
        // Returns false and has no effect when the controller is already in the requested state.
        if (_isLocking == freezeFlag)
        {
            return false;
        }

        if (freezeFlag)
        {
            _isLocking = true;
            MonoBehaviourSingleton<ViewLockProcess>.Instance.StartLock();
            // While the view is locked, the back key unlocks it through this same method.
            MonoBehaviourSingleton<InputMessageCenter>.Instance.PostBackKeyHandler(InputHandlerType.BackKey, () => { return PlayerFreeze(false); });
        }
        else
        {
            _isLocking = false;
            MonoBehaviourSingleton<ViewLockProcess>.Instance.StopLock();
        }
        return true;
    }

    public void SetExitCinemaSceneHandler()
    {
        MonoBehaviourSingleton<InputMessageCenter>.Instance.PostBackKeyHandler(InputHandlerType.BackKey, () => { ExitPlayerImmediately(); return true; });
    }

    private void doubleClickHandler()
    {
        // Double clicks that land on something hit by the raycast are ignored; only clicks on
        // empty space toggle playback.
        if (!InputAdaptor.RaycastEmpty)
            return;
        SetPauseResume(MonoBehaviourSingleton<VideoPlayer>.Instance.IsPlaying);
        MonoBehaviourSingleton<VideoUIManager>.Instance.SwitchLockPlayPauseBtns();
    }

    public void onCalibrationEnd(MessageBase message)
    {
        // Enables the raycast module on the parent object only while this controller is active and
        // enabled.
        InputManager.SwitchRaycastModule(gameObject.transform.parent.gameObject, isActiveAndEnabled);
    }

    public void ExitPlayerImmediately()
    {
        // The view is unlocked first so that a lock does not outlive the player.
        PlayerFreeze(false);

        // Scenes whose names contain Standalone or Prepare quit the application; any other scene
        // only unloads the movie player scene.
        if (SceneManager.GetActiveScene().name.IndexOf("Standalone") != -1 || SceneManager.GetActiveScene().name.IndexOf("Prepare") != -1)
        {
            Application.Quit();
        }
        else
        {
            SceneLoader.Instance.RequestUnload(SceneLoader.Instance.MOVIE_PLAYER_SCENE);
        }
    }

    void OnDisable()
    {
        // The InputAdaptor instance may already be gone when this object is disabled, so it is
        // checked first.
        if (MonoBehaviourSingleton<InputAdaptor>.Instance != null)
        {
            MonoBehaviourSingleton<InputAdaptor>.Instance.OnDoubleClick -= doubleClickHandler;
        }
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.UPDATE_CURRENT_RAYCASTER, onCalibrationEnd);
    }

    void OnDestroy()
    {
        // Saving here records the resume position whenever the controller is destroyed, such as
        // when its scene unloads.
        SavePlayTime();
    }
}
