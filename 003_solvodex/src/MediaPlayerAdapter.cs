/*
 * Holds the current video's play mode, the overview and particular types derived from it, and the
 * ratio, clarity, scene and local-source flags, and uses them to set up the curtain, view lock,
 * seats, cinema objects and settings UI for playback. UpdateVideoTypeFlag and SetLocalVideoFlag
 * need to run before InitSettingBarStyle, AdjustSeatState, AdjustCinemaScene and LockDefaultBtn,
 * because those read OverviewType, ParticularType and IsLocalVideo. InitSettingBarStyle shows one
 * settings bar and records it in currentActiveSettingBar, which AdjustSettingBarStyle then reads.
 * Stored player preferences supply the clarity sources, the lock flag and the curtain fill,
 * stretch and top-margin values.
 */
using UnityEngine;
using solvodex;

public class MediaPlayerAdapter : MonoBehaviourSingleton<MediaPlayerAdapter>
{
	public VideoPlayMode CurrentPlayMode { get; private set; }
	public VideoOverviewType OverviewType { get; private set; }
	public VideoParticularType ParticularType { get; private set; }
	public VideoSettingBar currentActiveSettingBar { get; private set; }
	public VideoRatioType RatioType { get; set; }
	public VideoClarityType ClarityType { get; set; }
	public VideoSceneType SceneType { get; set; }
	public bool IsLocalVideo { get; private set; }

	# region Init
	public void SetPlayerCurtain()
	{
		// The ratio is reset to _16T9 on every call, before the curtain is switched, so a ratio
		// chosen earlier does not carry over.
		RatioType = VideoRatioType._16T9;
		MonoBehaviourSingleton<CurtainManager>.Instance.SwitchCurtain();
		MonoBehaviourSingleton<CurtainManager>.Instance.SetCurtainRatio(RatioType);
		// Saved fill and stretch factors apply only when the stored InitLock flag is 1. An unset
		// key reads as 0, so in that case the defaults stay.
		if (PlayerPrefs.GetInt("InitLock") == 1)
		{
			MonoBehaviourSingleton<CurtainManager>.Instance.CurtainFillScreen(PlayerPrefs.GetFloat("FillRatio"));
			MonoBehaviourSingleton<CurtainManager>.Instance.StretchCurtain(PlayerPrefs.GetFloat("WidthRatio"), PlayerPrefs.GetFloat("HeightRatio"));
		}
	}

	/// <summary>
	/// Checks SD, HD and UD in that order, so a later non-empty source overrides an earlier one and
	/// the last available source wins. If all three are empty, ClarityType keeps its previous
	/// value.
	/// </summary>
	public void SetClarityFlag()
	{
		if (!string.IsNullOrEmpty(PlayerPrefs.GetString("SDSource")))
		{
			ClarityType = VideoClarityType.SD;
		}
		if (!string.IsNullOrEmpty(PlayerPrefs.GetString("HDSource")))
		{
			ClarityType = VideoClarityType.HD;
		}
		if (!string.IsNullOrEmpty(PlayerPrefs.GetString("UDSource")))
		{
			ClarityType = VideoClarityType.UD;
		}
	}

	public void SetInitLock()
	{
		if (PlayerPrefs.GetInt("InitLock") == 1)
		{
			// Locks the view offset downward by the stored TopMargin, under the same InitLock flag
			// that the curtain setup uses.
			MonoBehaviourSingleton<ViewLockProcess>.Instance.StartLock(new Vector3(0,-PlayerPrefs.GetFloat("TopMargin"),0));
		}
	}

	public void AdjustSeatState()
	{
		// Scenes without a SwitchSeat instance skip seat handling entirely.
		if (MonoBehaviourSingleton<SwitchSeat>.Instance == null)
			return;
		MonoBehaviourSingleton<SwitchSeat>.Instance.InitComponent();
		// A Normal overview restores the saved seat and UI state; every other overview
		// re-initializes it.
		if (OverviewType == VideoOverviewType.Normal)
		{
			MonoBehaviourSingleton<SwitchSeat>.Instance.RestoreSeatAndUIState();
		}
		else
		{
			MonoBehaviourSingleton<SwitchSeat>.Instance.InitSeatAndUIState();
		}
	}

	public void AdjustCinemaScene()
	{
		CinemaObjSwitchManager switchMgr = MonoBehaviourSingleton<CinemaObjSwitchManager>.Instance;
		// All cinema objects are turned off first and turned back on only for a Normal overview
		// with the lights on, so other overviews never show them.
		switchMgr.SwitchAllObj(false);
		if (OverviewType == VideoOverviewType.Normal && MonoBehaviourSingleton<SwitchLight>.Instance.IsLightOn)
		{
			switchMgr.SwitchAllObj(true);
		}
	}

	public void UpdateVideoTypeFlag(VideoPlayMode mode)
	{
		CurrentPlayMode = mode;
		// The order matters: calculateParticularType reads OverviewType, so the overview has to be
		// stored first.
		OverviewType = calculateOverviewType((int)mode);
		ParticularType = calculateParticularType((int)mode);

		Debug.Log("mode is " + mode.ToString() + "overview is" + OverviewType.ToString() + "particulat type is " + ParticularType.ToString());
	}

	public void SetLocalVideoFlag(string sdUrl)
	{
		// Resetting first means a flag left from the previous video does not survive an empty or
		// non-local URL.
		IsLocalVideo = false;
		if (!string.IsNullOrEmpty(sdUrl))
		{
			if (solvodex.FileUtils.IsLocalFile(sdUrl) || solvodex.FileUtils.IsLANSharingFile(sdUrl))
			{
				IsLocalVideo = true;
			}
		}
	}
	#endregion

	#region Settings
	public void InitSettingBarStyle()
	{
		// Inactive children are included so that bars hidden by an earlier call are still found
		// and reset.
		VideoSettingBar[] settingBar = transform.GetComponentsInChildren<VideoSettingBar>(true);
		foreach (VideoSettingBar setting in settingBar)
		{
			setting.gameObject.SetActive(false);
		}

		// Exactly one bar is turned on. A local or LAN file gets the local bar whatever its
		// overview; otherwise a Normal overview gets the online bar and every other overview gets
		// the pano bar.
		if (IsLocalVideo)
		{
			transform.GetComponentInChildren<LocalVideoSettingBar>(true).gameObject.SetActive(true);
		}
		else
		{
			if (OverviewType == VideoOverviewType.Normal)
			{
				transform.GetComponentInChildren<OnlineVideoSettingBar>(true).gameObject.SetActive(true);
			}
			else
			{
				transform.GetComponentInChildren<PanoVideoSettingBar>(true).gameObject.SetActive(true);
			}
		}
		//check current btnbar.
		foreach (VideoSettingBar setting in settingBar)
		{
			if (setting.gameObject.activeSelf)
			{
				currentActiveSettingBar = setting;
			}
		}
		
	}

	public void AdjustSettingBarStyle()
	{
		// Relies on InitSettingBarStyle having set currentActiveSettingBar. The local bar toggles
		// its pano layout by overview, while the online and pano bars switch to their UD layout
		// only when ClarityType is UD.
		if (currentActiveSettingBar is LocalVideoSettingBar)
		{
			LocalVideoSettingBar current = currentActiveSettingBar as LocalVideoSettingBar;
			if (OverviewType == VideoOverviewType.Normal)
			{
				current.SwitchToPanoMode(false);
			}
			else
			{
				current.SwitchToPanoMode(true);
			}
		}
		else if (currentActiveSettingBar is OnlineVideoSettingBar)
		{
			(currentActiveSettingBar as OnlineVideoSettingBar).SwitchToBlurayMode(ClarityType == VideoClarityType.UD);
		}
		else if (currentActiveSettingBar is PanoVideoSettingBar)
		{
			(currentActiveSettingBar as PanoVideoSettingBar).SwitchToBlurayMode(ClarityType == VideoClarityType.UD);
		}
		// Hooks the progress bar's total-time update to the player's prepared event.
		VideoPlayer.Instance._OnPrepared += VideoProgressbar.Instance.UpdateMovieTotalTime;
	}


	public void LockDefaultBtn()
	{
		// Each button group is matched by its concrete type and has its default child button
		// locked. Groups of other types are left alone.
		VideoSetBtns[] setBtns = transform.GetComponentsInChildren<VideoSetBtns>(true);
		for (int i = 0; i != setBtns.Length; i++)
		{
			VideoSetBtns setbtn = setBtns[i];
			if (setbtn is VideoCurtainModeSet)
			{
				setDefaultModeBtn(setbtn as VideoCurtainModeSet);
			}
			else if (setbtn is VideoRatioSet)
			{
				setDefaultRatioBtn(setbtn as VideoRatioSet);
			}
			else if (setbtn is VideoClaritySet)
			{
				setDefaultClarityBtn(setbtn as VideoClaritySet);
			}
			else if (setbtn is VideoSceneSet)
			{
				setDefaultSceneBtn(setbtn as VideoSceneSet);
			}
		}
	}

    private VideoOverviewType calculateOverviewType(int modeIndex)
    {
        VideoOverviewType overview = VideoOverviewType.Normal;
        // Integer division tests the thresholds from the top: a quotient by 64 that is not zero
        // gives FishEye, then by 32 gives Hemi, then by 16 gives Pano, and anything else is
        // Normal. For example, 40 gives 40/64 = 0 and 40/32 = 1, so the result is Hemi.
        if (modeIndex / 64 != 0)
        {
            overview = VideoOverviewType.FishEye;
        }
        else if (modeIndex / 32 != 0)
        {
            overview = VideoOverviewType.Hemi;
        }
        else if (modeIndex / 16 != 0)
        {
            overview = VideoOverviewType.Pano;
        }
        else
        {
            overview = VideoOverviewType.Normal;
        }
        return overview;
    }

    private VideoParticularType calculateParticularType(int modeIndex)
    {
        // The particular type is the mode index minus the overview's numeric value, so it is
        // correct only after OverviewType has been set.
        return (VideoParticularType)(modeIndex - (int)OverviewType);
    }

	private void setDefaultModeBtn(VideoCurtainModeSet modeSetBtn)
	{
		// The button is looked up by a child named with both enum names joined together. This
		// lookup and the ratio lookup expect that child to exist, whereas the clarity and scene
		// lookups skip a missing child.
		string defaultState = OverviewType.ToString() + ParticularType.ToString();
		modeSetBtn.UpdateBtnLockState(modeSetBtn.transform.Find(defaultState).GetComponent<SolvodexUISimpleButton>());
	}

	private void setDefaultRatioBtn(VideoRatioSet ratioSetBtn)
	{
		string defaultState = RatioType.ToString();
		ratioSetBtn.UpdateBtnLockState(ratioSetBtn.transform.Find(defaultState).GetComponent<SolvodexUISimpleButton>());
	}

	private void setDefaultClarityBtn(VideoClaritySet ClaritySetBtn)
	{
		string defaultState = ClarityType.ToString();
		Transform btnTransform = ClaritySetBtn.transform.Find(defaultState);
		if (btnTransform != null)
		{
			ClaritySetBtn.UpdateBtnLockState(btnTransform.GetComponent<SolvodexUISimpleButton>());
		}
	}

	private void setDefaultSceneBtn(VideoSceneSet SceneSetBtn)
	{
		string defaultState = SceneType.ToString();
		Transform btnTransform = SceneSetBtn.transform.Find(defaultState);
		if (btnTransform != null)
		{
			SceneSetBtn.UpdateBtnLockState(btnTransform.GetComponent<SolvodexUISimpleButton>());
		}
	}
	#endregion
}
