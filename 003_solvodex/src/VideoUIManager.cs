/*
 * Controls the in-player video UI: the title and setting bar or an expansion bar, volume and
 * panorama-rotation popups, the loop confirmation, fast-step hints and lock-mode play/pause
 * buttons. Most show paths call reCountDownCloseTime, which restarts a 3-second real-time
 * coroutine that hides these elements unless the pointer is over something clickable or playback
 * is paused. Update runs only in the Cinema scene state; it opens the UI on an empty click, feeds
 * touch movement to the volume window, and refreshes the cursor when UIIsShowing changes. Back-key
 * handlers posted to InputMessageCenter close whatever was opened.
 */
using solvodex;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class VideoUIManager : MonoBehaviourSingleton<VideoUIManager>
{

	public bool UseExpansionBar;
	private GameObject VideoTitle;
	private GameObject SettingBar;
	private GameObject videoInfoWindow;

	//调节音量指针
	public GameObject VolumeWindowPrefab;
	private GameObject volumeWindowGameobj;
	private VolumeWindow volumeWindow;

	//全景旋转指针
	public GameObject PanoRotateWindowPrefab;
	private GameObject panoRotateWindow;


	//循环确认窗口
	public GameObject LoopConfirmWindowPrefab;

	private GameObject ConfirmWindow;


	//快进快退窗口
	private GameObject[] fastStepWindows;
	private SolvodexUIText stepTimePanel;

	//暂停窗口、播放窗口
	private GameObject[] LockPlayPauseBtns;

	private Transform CameraCenter;

	/// <summary>
	/// True while the title and setting bar are hidden; TrySwitchSettingUIState acts only when this
	/// equals the requested On value.
	/// </summary>
	private bool settingUIDisappeared = true;
	/// <summary>
	/// Holds the previous frame's UIIsShowing so Update refreshes the cursor only on a change.
	/// </summary>
	private bool lastFrameUIIsShowing;

	/// <summary>
	/// Counts as showing while the setting UI is up or a rotate or confirm window exists, plus the
	/// fold/unfold set when the expansion bar is in use.
	/// </summary>
	public bool UIIsShowing
	{
		get
		{
			bool ret = !settingUIDisappeared || panoRotateWindow != null || ConfirmWindow != null;

			if (UseExpansionBar)
			{
				return ret || !VideoExpansionBar.Instance.FoldUnfoldSetDisappeared;
			}
			else
			{
				return ret;
			}
		}
	}

	/// <summary>
	/// Resolves children by fixed paths; a missing path makes the .gameObject access throw. The
	/// fast-step array is ordered forward then backward, and the lock array play then pause, and
	/// later methods rely on these indices.
	/// </summary>
	protected override void InitComponents()
	{
		base.InitComponents();
		VideoTitle = transform.Find("Title").gameObject;
		SettingBar = transform.Find("SettingBar").gameObject;
		// Searches the grandparent's children, inactive ones included, so a hidden info window is
		// still found.
		videoInfoWindow = transform.parent.parent.GetComponentInChildren<VideoInfoWindow>(true).gameObject;
		CameraCenter = GameObject.Find("UI/SolvodexCameraRig/TrackingSpace/CenterEyeAnchor").transform;

		fastStepWindows = new GameObject[] { transform.Find("FastStep/FastForward").gameObject, transform.Find("FastStep/FastBackward").gameObject };
		stepTimePanel = transform.Find("FastStep").GetComponentInChildren<SolvodexUIText>(true);

		LockPlayPauseBtns = new GameObject[] { transform.Find("LockPlayPause/Play").gameObject, transform.Find("LockPlayPause/Pause").gameObject };

	}

	private void Start()
	{
		InitComponents();
		// When playback ends, the AutoExit preference set to 1 leaves the player at once.
		// Otherwise the UI is hidden and a loop confirmation window is created and set to the Loop
		// type.
		VideoPlayer.Instance._OnPlayComplete += () =>
		{
			if (PlayerPrefs.GetInt("AutoExit") == 1)
			{
				PlayerController.Instance.ExitPlayerImmediately();
			}
			else
			{
				TryTurnOffExpansionBarAndSettingUI();
				ConfirmWindow = Instantiate(LoopConfirmWindowPrefab, transform, false);
				SetConfirmWindowType(ConfirmWindow);
			}
		};

		VideoPlayer.Instance._OnSeekComplete += () =>
		{
			this.TryCloseFastStepWindow();
		};

		// Pointing at nothing starts the hide timer; pointing at something stops every coroutine
		// on this component, which cancels that timer.
		InputAdaptor.Instance.OnJustRaycastEmpty += justRaycastEmptyHandler;
		InputAdaptor.Instance.OnJustRaycastSth += justRaycastSthHandler;

	}

	private void Update()
	{
		if (SceneLoader.Instance.State !=SceneLoader.SceneState.Cinema)
		{
			return;
		}

		if (InputAdaptor.ClickEmpty)
		{
			TryTurnOnExpansionBarAndSettingUI();
		}

		// A touch distance of 0 means no movement, so the volume window only gets non-zero values,
		// and each one restarts the hide timer.
		if (volumeWindow != null && InputAdaptor.TouchDistance != 0)
		{
			volumeWindow.sendFingerTouchData((int)InputAdaptor.TouchDistance);
			reCountDownCloseTime();
		}

		if (lastFrameUIIsShowing != UIIsShowing)
		{
			CursorManager.Instance.RefreshCursorState();
		}
		lastFrameUIIsShowing = UIIsShowing;
	}

	/// <summary>
	/// After the real-time wait, it aborts if the pointer is over a clickable object or the video
	/// is not playing. Otherwise it closes the bar or setting UI, volume, fast-step and lock
	/// buttons.
	/// </summary>
	IEnumerator TurnOffAllUIAfterS(float time)
	{
		yield return new WaitForSecondsRealtime(time);
		if (InputManager.CurrentRaycastClickable()||!VideoPlayer.Instance.IsPlaying)
		{
			yield break;
		}
		TryTurnOffExpansionBarAndSettingUI();
		TryCloseVolumeWindow();
		TryCloseFastStepWindow();
		TryCloseLockPlayPauseBtns();

	}

	public VolumeWindow TryShowVolumeWindow()
	{

		// Creates the window only when both the component and the object references are null, then
		// scales it to half size, registers its close on the back key, and hides the other UI. The
		// timer restarts even when the window was already open.
		if (volumeWindow == null & volumeWindowGameobj == null)
		{
			//因为Volume和PanoRotate互斥，所以只需要单独判断Volume就行
			volumeWindowGameobj = GameObject.Instantiate(VolumeWindowPrefab, this.transform, false);
			volumeWindow = volumeWindowGameobj.GetComponent<VolumeWindow>();
			volumeWindow.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			InputMessageCenter.Instance.PostBackKeyHandler(InputHandlerType.BackKey, TryCloseVolumeWindow);
			TryTurnOffExpansionBarAndSettingUI();
			this.TryCloseFastStepWindow();
		}

		reCountDownCloseTime();

		return volumeWindow;
	}

	bool TryCloseVolumeWindow()
	{
		if (volumeWindowGameobj == null)
		{
			return false;
		}

		Destroy(volumeWindowGameobj);
		volumeWindowGameobj = null;
		volumeWindow = null;


		return true;
	}

	public GameObject TryShowRotateWindow()
	{
		if (panoRotateWindow == null)
		{
			panoRotateWindow = Instantiate(PanoRotateWindowPrefab, this.transform, false);
			// Passing false to the turn-off call also hides the fold/unfold set when the expansion
			// bar is used, so only the rotate window stays visible.
			InputMessageCenter.Instance.PostBackKeyHandler(InputHandlerType.Both, TryCloseRotateWindow);
			TryTurnOffExpansionBarAndSettingUI(false);
		}

		return panoRotateWindow;
	}

	bool TryCloseRotateWindow()
	{
		if (panoRotateWindow == null)
		{
			return false;
		}

		Destroy(panoRotateWindow);

		return true;
	}

	/// <summary>
	/// With the expansion bar, the bar folds, and keepUnFoldBtn false also hides its fold/unfold
	/// set. Otherwise the title and setting bar are switched off.
	/// </summary>
	public bool TryTurnOffExpansionBarAndSettingUI(bool keepUnFoldBtn = true)
	{
		if (UseExpansionBar)
		{
			if (!keepUnFoldBtn)
			{
				VideoExpansionBar.Instance.HidefoldUnfoldSet();
			}

			return VideoExpansionBar.Instance.SwitchExpansionBarFoldState(false);
		}

		return TrySwitchSettingUIState(false);
	}

	/// <summary>
	/// Restarts the hide timer even when nothing new is shown. With the expansion bar,
	/// directlyUnfoldBar also unfolds the bar, but the return value reflects only showing the
	/// fold/unfold set.
	/// </summary>
	public bool TryTurnOnExpansionBarAndSettingUI(bool directlyUnfoldBar = false)
	{
		reCountDownCloseTime();

		if (UseExpansionBar)
		{
			bool ret = VideoExpansionBar.Instance.ShowFoldUnfoldSet();

			if (directlyUnfoldBar)
			{
				VideoExpansionBar.Instance.SwitchExpansionBarFoldState(true);
			}

			return ret;
		}

		return TrySwitchSettingUIState(true);
	}

	/// <summary>
	/// Returns false when the request matches the current state: asking for On while already shown
	/// means settingUIDisappeared is false, which differs from true, so it stops. Opening is also
	/// refused during view lock unless the DayDream module is active. The flag flips before the
	/// open or close runs.
	/// </summary>
	bool TrySwitchSettingUIState(bool On)
	{
		if (SettingBar == null || VideoTitle == null)
		{
			return false;
		}

		if (settingUIDisappeared != On)
		{
			return false;
		}

		if (On && !DayDreamControllerAdaptor.isDayDreamModule && ViewLockProcess.IsLocking)
		{
			return false;
		}

		settingUIDisappeared = !On;

		if (On)
		{
			return TryOpenSettingUI();
		}
		else
		{
			return TryCloseSettingUI();
		}
	}

	public bool SwitchSettingUI(bool show)
	{
		if (show)
		{
			this.reCountDownCloseTime();
		}
		return TrySwitchSettingUIState(show);
	}

	/// <summary>
	/// Turns the UI to face the user before showing it, closes the volume and rotate popups, and
	/// registers a back-key handler that hides it again.
	/// </summary>
	bool TryOpenSettingUI()
	{
		SetUIFaceUser();

		SettingBar.SetActive(true);
		VideoTitle.SetActive(true);

		TryCloseVolumeWindow();
		TryCloseRotateWindow();

		InputMessageCenter.Instance.PostBackKeyHandler(InputHandlerType.BackKey, () =>
		{
			return TryTurnOffExpansionBarAndSettingUI();
		});
		return true;
	}

	bool TryCloseSettingUI()
	{
		SettingBar.SetActive(false);
		VideoTitle.SetActive(false);
		return true;
	}

	//这种关闭方式确认过，能保证当前的关闭批次条目不被关闭
	public bool TryCloseVideoInfo()
	{
		if (!videoInfoWindow.activeSelf)
		{
			return false;
		}
		VideoRecommendWindow_Cinema.VideoInfoOn = false;
		videoInfoWindow.SetActive(false);
		return true;
	}


	public bool TryCloseLoopConfimWindow()
	{
		if (ConfirmWindow == null)
		{
			return false;
		}

		GameObject.Destroy(ConfirmWindow);
		ConfirmWindow = null;

		return true;
	}

	/// <summary>
	/// Index 0 shows the forward hint and 1 the backward one. The step text joins a localized
	/// prefix for the direction, deltaTime and a localized suffix. It then opens the UI with the
	/// bar unfolded, so the progress bar can mark targetTime.
	/// </summary>
	public void SwitchFastStepWindow(bool forward, float targetTime, int deltaTime)
	{
		if (fastStepWindows.Length != 2)
		{
			return;
		}

		int showIndex = forward ? 0 : 1;
		for (int i = 0; i != fastStepWindows.Length; i++)
		{
			fastStepWindows[i].SetActive(showIndex == i);
		}
		stepTimePanel.gameObject.SetActive(true);


		if (forward)
		{
			stepTimePanel.TextString = LocalStrings.Instance().Get(51463) + deltaTime + LocalStrings.Instance().Get(51465);
		}
		else
		{
			stepTimePanel.TextString = LocalStrings.Instance().Get(51464) + deltaTime + LocalStrings.Instance().Get(51465);
		}

		TryTurnOnExpansionBarAndSettingUI(true);

		VideoProgressbar.Instance.ShowPointTime(targetTime);

		reCountDownCloseTime();
	}

	/// <summary>
	/// Returns false when neither hint is active, so a seek completing without a fast step changes
	/// nothing.
	/// </summary>
	bool TryCloseFastStepWindow()
	{
		if (fastStepWindows == null || fastStepWindows.Length != 2)
		{
			return false;
		}

		if (!fastStepWindows[0].activeSelf && !fastStepWindows[1].activeSelf)
		{
			return false;
		}

		fastStepWindows[0].SetActive(false);
		fastStepWindows[1].SetActive(false);
		stepTimePanel.gameObject.SetActive(false);
		VideoProgressbar.Instance.HidePointTime();

		return true;
	}

	/// <summary>
	/// In view lock without the DayDream module, only the lock-mode play/pause buttons are shown;
	/// otherwise the full UI opens with the bar unfolded.
	/// </summary>
	public void ShowPausePlayUI()
	{
		if (ViewLockProcess.IsLocking && !DayDreamControllerAdaptor.isDayDreamModule)
		{
			this.SwitchLockPlayPauseBtns();
		}
		else
		{
			TryTurnOnExpansionBarAndSettingUI(true);
		}
	}

	public void SwitchLockPlayPauseBtns()
	{
		if (LockPlayPauseBtns.Length != 2)
		{
			return;
		}
		if (!ViewLockProcess.IsLocking || DayDreamControllerAdaptor.isDayDreamModule)
		{
			return;
		}

		foreach (var item in LockPlayPauseBtns)
		{
			item.SetActive(false);
		}

		// While playing it shows index 1, the Pause object; while paused it shows index 0, the
		// Play object.
		int index = VideoPlayer.Instance.IsPlaying ? 1 : 0;

		LockPlayPauseBtns[index].SetActive(true);

		this.reCountDownCloseTime();

	}

	public bool TryCloseLockPlayPauseBtns()
	{
		if (LockPlayPauseBtns.Length != 2)
		{
			return false;
		}

		if (!LockPlayPauseBtns[0].activeSelf && !LockPlayPauseBtns[1].activeSelf)
		{
			return false;
		}

		LockPlayPauseBtns[0].SetActive(false);
		LockPlayPauseBtns[1].SetActive(false);
		return true;
	}


	/// <summary>
	/// Uses forward-plus-face rotation toward the center eye for the expansion bar and
	/// center-of-view placement for the setting bar.
	/// </summary>
	public void SetUIFaceUser()
	{
		if (MediaPlayerAdapter.Instance.OverviewType == VideoOverviewType.None)
		{
			return;//landscape没有线段细分，所以没有SetForward的优化效果，反面还会引起抖动
		}

		if (UseExpansionBar)
		{
			SolvodexUIUtils.SetForwardAndFaceRotation(this.transform, CameraCenter, Vector3.zero, -1);
		}
		else
		{
			SolvodexUIUtils.SetCenterOfViewAndFaceRotation(this.transform, CameraCenter);
		}

	}

	public void InitUIPosition()
	{
		if (MediaPlayerAdapter.Instance.OverviewType != VideoOverviewType.None)
		{
			return;
		}

		this.transform.localRotation = new Quaternion();
	}

	/// <summary>
	/// Stops every coroutine on this component, not only the hide timer, then starts a single new
	/// 3-second one.
	/// </summary>
	void reCountDownCloseTime()
	{
		this.StopAllCoroutines();
		StartCoroutine(TurnOffAllUIAfterS(3f));
	}

	void SetConfirmWindowType(GameObject ConfirmWindow)
	{
		var _ConfirmWindow = ConfirmWindow.GetComponent<CinemaConfirmWindow>();
		_ConfirmWindow.Init(CinemaConfirmWindow.ConfirmType.Loop);
	}

	/// <summary>
	/// Unsubscribes the named raycast handlers and UpdateMovieTotalTime from the video player's
	/// prepared event; the lambdas added in Start are not removed here.
	/// </summary>
	private void OnDestroy()
	{
		if (InputAdaptor.Instance != null)
		{
			InputAdaptor.Instance.OnJustRaycastEmpty -= justRaycastEmptyHandler;
			InputAdaptor.Instance.OnJustRaycastSth -= justRaycastSthHandler;
		}

		if (VideoPlayer.Instance != null)
		{
			VideoPlayer.Instance._OnPrepared -= VideoProgressbar.Instance.UpdateMovieTotalTime;
		}

	}

	void justRaycastEmptyHandler()
	{
		this.StartCoroutine(this.TurnOffAllUIAfterS(3));
	}

	void justRaycastSthHandler()
	{
		this.StopAllCoroutines();
	}

}
