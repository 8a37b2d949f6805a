/*
 * Runs a settings panel whose child SettingEntry buttons all report clicks to OnSettingClick,
 * which dispatches on the entry name to open one popup window at a time through LauncherApp. The
 * currently open popup is kept in the static _popupWindow, so opening another first deactivates
 * and closes it. The static isVolumeWindowShowed flag records whether that popup is the volume
 * window, so VOLUME_CHANGED messages can refresh it in place instead of reopening it. The GUI
 * message handlers and the popup ignore-list entries are added in OnEnable and removed in
 * OnDisable, and Update shows a badge with the cached-download count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using solvodex;

public class SettingsList : MonoBehaviour {
	/// <summary>
	/// Static, so every SettingsList shares one current popup; it starts null and is replaced by
	/// whatever each OpenModalPopup or OpenFavoriteOrHistory call returns.
	/// </summary>
	public static GameObject _popupWindow;
	public GameObject volumeWindow;
	public GameObject brightnessWindow;
	public GameObject wifiWindow;
	public GameObject btWindow;
	public GameObject favoriteWindow;
	public GameObject historyWindow;
	public GameObject cacheWindow;
	public GameObject cleanWindow;
	public GameObject solvodexControllerWindow;

	/// <summary>
	/// Starts at -1 so the first Update applies the badge state for whatever count the download
	/// manager returns, unless that count is itself -1.
	/// </summary>
	private int PreCachedCount = -1; 

	private SolvodexUISimpleButton _mark;

	/// <summary>
	/// Looked up lazily under "Right/Mark" and cached; SetMarkIconParent may later move it
	/// elsewhere, but the cached reference still points at the same component.
	/// </summary>
	public SolvodexUISimpleButton Mark
	{
		get 
		{
			if(_mark == null)
			{
				_mark = this.transform.Find("Right/Mark").GetComponent<SolvodexUISimpleButton>();
			}
			return _mark;
		}
	}

	/// <summary>
	/// Set when a popup whose name contains "Volume" is opened and cleared when one is closed;
	/// showVolumeKeyCodeEventPop reads it to choose between updating and opening.
	/// </summary>
	static bool isVolumeWindowShowed = false;

    /// <summary>
    /// Captured in Start so the badge can be put back at its original spot when it is reparented
    /// under "Right" again.
    /// </summary>
    Vector3 originMarkLocalPosition;
   

	void OnEnable() {
		GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.MEMORY_CLEANED, showCleanedMemoryPop);
		GUIMessageCenter.GetInstance ().RegisterGUIMessageHandler (MessageType.VOLUME_CHANGED, showVolumeKeyCodeEventPop);
        //switch the raycast module
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.UPDATE_CURRENT_RAYCASTER, onSolvodexPointerModuleChange);
        // Chooses the raycast module from the DayDream flag; the same call runs again whenever an
        // UPDATE_CURRENT_RAYCASTER message arrives.
        InputManager.SwitchRaycastModule(this.gameObject, !DayDreamControllerAdaptor.isDayDreamModule);

        UpdateEntryBtnTex ();

		// The volume and brightness window names are added to the popup manager's ignore list here
		// and removed by name in OnDisable, so enables and disables must stay paired.
		MonoBehaviourSingleton<PopupManager>.Instance.PopupIgnoreClickEmptyClose.Add (this.volumeWindow.name);
		MonoBehaviourSingleton<PopupManager>.Instance.PopupIgnoreClickEmptyClose.Add (this.brightnessWindow.name);

	}

	void Start(){
		// Passing true also finds inactive entries, so hidden buttons get the callback too; Start
		// runs once, so the hookup happens only once.
		SettingEntry[] Btns = this.transform.GetComponentsInChildren<SettingEntry> (true);
		foreach (SettingEntry btn in Btns) {
			btn.OnClick = OnSettingClick;
		}
		originMarkLocalPosition = Mark.transform.localPosition;
	}

    public void SetMarkIconParent(Transform _parent)
    {
        Mark.transform.SetParent(_parent);

        if(_parent.name == "Right")
        {
            Mark.transform.localPosition = originMarkLocalPosition;
        }
    }

	void OnDisable(){
		GUIMessageCenter.GetInstance ().UnRegisterGUIMessageHandler (MessageType.MEMORY_CLEANED, showCleanedMemoryPop);
		GUIMessageCenter.GetInstance ().UnRegisterGUIMessageHandler (MessageType.VOLUME_CHANGED, showVolumeKeyCodeEventPop);
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.UPDATE_CURRENT_RAYCASTER, onSolvodexPointerModuleChange);

        MonoBehaviourSingleton<PopupManager>.Instance.PopupIgnoreClickEmptyClose.Remove(this.volumeWindow.name);
		MonoBehaviourSingleton<PopupManager>.Instance.PopupIgnoreClickEmptyClose.Remove(this.brightnessWindow.name);

        // Returns the badge to "Right", which also restores its original local position.
        SetMarkIconParent(this.transform.Find("Right"));
    }

	protected void OnSettingClick(string value){
        Debug.Log("OnSettingClick value " + value);

		// Derives the entry name from the open window's name, e.g. "VolumeWindow":
		// IndexOf("Window") is 6, Substring gives "Volume", plus "Entry" gives "VolumeEntry";
		// clicking that entry again returns early. Popup names are therefore expected to contain
		// "Window".
		if (_popupWindow != null && value == _popupWindow.name.Substring(0, _popupWindow.name.IndexOf("Window")) + "Entry"){

		    // current value has been opened
		    Debug.Log("Window " + value + "has been opened");
			return;
		}

		DontDestroyVideoSource ();

		// Calibration and cleaning open no popup, so the current pages are left visible for them.
		if (value != "CalibrateEntry" && value != "CleanEntry") {
			MonoBehaviourSingleton<LauncherApp>.Instance.HideAllPage ();
		}
		
		switch(value){
			case "CalibrateEntry":
				entryCalibrate(); 
				break;
			case "WifiScrollEntry":
				entryWifi(); 
				break;
			case "BTScrollEntry":
				entryBluetooth(); 
				break;
			case "DownloadScrollEntry":
				entryDownload(); 
				break;
			case "FavoriteEntry":
				entryFavorite(); 
				break;
			case "HistoryEntry":
				entryHistory(); 
				break;
			case "VolumeEntry":
				entryVolume(); 
				break;
			case "BrightnessEntry":
				entryBrightness(); 
				break;
			case "CleanEntry":
				entryClean(); 
				break;
			case "SolvodexControllerScrollEntry":
				entrySolvodexController();
				break;
			default: 
				break;
		}
		// After any click, every active entry is un-highlighted again.
		UpdateEntryBtnTex ();
	}

	private void UpdateEntryBtnTex(){
		// Without the includeInactive flag, only active entries are reset here.
		SettingEntry[] Btns = this.transform.GetComponentsInChildren<SettingEntry>();
		for (int i = 0; i != Btns.Length; ++i) {
			Btns[i].DisHighlightBtn(Btns[i].name);
		}
	}

    private void Update() {
        // Polled every frame, but the badge is touched only when the count changes; e.g. a count
        // of 3 shows the badge with "3", and 0 hides it.
        int CachedCount = M3U8DownloadManager.Instance().GetCachedItemCount();

        if (PreCachedCount != CachedCount) {
            if (CachedCount > 0) {
     
                Mark.gameObject.SetActive(true);

				Mark.LabelText = CachedCount.ToString();
            } else {
                Mark.gameObject.SetActive(false);
            }

            PreCachedCount = CachedCount;
        }
    }
	
	
	protected void entryCalibrate(){
		// Once CalibrateView invokes the callback, the CalibrateEntry texture is reset to its
		// non-highlighted state.
		MonoBehaviourSingleton<VRViewCalibrator>.Instance.CalibrateView(() => {
			Transform trans = this.transform.Find("CalibrateEntry");
			trans.GetComponent<SettingEntry>().UpdateTexture("CalibrateEntry", false);
		});
	}
	
	protected void entryWifi(){
		SwitchPopupWindow (_popupWindow, wifiWindow);
        GetComponentInParent<LauncherApp>().isFingerTouchEnabled = true;
	}
	
	protected void entryBluetooth(){
		SwitchPopupWindow (_popupWindow, btWindow);
        GetComponentInParent<LauncherApp>().isFingerTouchEnabled = true;
    }
	
	protected void entryDownload(){
		SwitchPopupWindow (_popupWindow, cacheWindow);
	}
	
	protected void entryFavorite(){
        // Favorites bypass SwitchPopupWindow: the current popup is deactivated and closed by hand,
        // the volume flag is cleared if that popup was the volume window, and the bool passed to
        // OpenFavoriteOrHistory is true only when a popup was closed first.
        if (_popupWindow != null) {

			if (_popupWindow.name.IndexOf ("Volume") != -1) {

				isVolumeWindowShowed = false;
			}

			Debug.Log ("entryFavorite _popupWindow != null");

            _popupWindow.SetActive(false);
			GetComponentInParent<LauncherApp>().ClosePopup(_popupWindow, null, true);
            // open favorite window
            _popupWindow = GetComponentInParent<LauncherApp>().OpenFavoriteOrHistory(favoriteWindow, FHScrollControl.EN_FHWindowType.EN_FAVORITE, true, () => { this.transform.parent.parent.gameObject.SetActive(true); ;});

        } else {
			Debug.Log ("entryFavorite _popupWindow == null");
			_popupWindow = GetComponentInParent<LauncherApp>().OpenFavoriteOrHistory(favoriteWindow, FHScrollControl.EN_FHWindowType.EN_FAVORITE, false, () => { this.transform.parent.parent.gameObject.SetActive(true); ;});
        }
	}
	
	/// <summary>
	/// Mirrors entryFavorite, using the history window and window type.
	/// </summary>
	protected void entryHistory(){
		if (_popupWindow != null) {

			if (_popupWindow.name.IndexOf ("Volume") != -1) {
				
				isVolumeWindowShowed = false;
			}

			_popupWindow.SetActive(false);
			
			GetComponentInParent<LauncherApp>().ClosePopup(_popupWindow, null, true);
			
			_popupWindow = GetComponentInParent<LauncherApp>().OpenFavoriteOrHistory(historyWindow, FHScrollControl.EN_FHWindowType.EN_HISTORY, true, () => { this.transform.parent.parent.gameObject.SetActive(true); ;});
			
		} else {
            
			_popupWindow = GetComponentInParent<LauncherApp>().OpenFavoriteOrHistory(historyWindow, FHScrollControl.EN_FHWindowType.EN_HISTORY, false, () => { this.transform.parent.parent.gameObject.SetActive(true); ;});
		}
	}
	
	protected void entryVolume(){
		SwitchPopupWindow (_popupWindow, volumeWindow);
        GetComponentInParent<LauncherApp>().isFingerTouchEnabled = true;
    }
	
	protected void entryBrightness(){
		SwitchPopupWindow (_popupWindow, brightnessWindow);
        GetComponentInParent<LauncherApp>().isFingerTouchEnabled = true;
    }

    protected void entrySolvodexController()
    {
        SwitchPopupWindow(_popupWindow, solvodexControllerWindow);
        GetComponentInParent<LauncherApp>().isFingerTouchEnabled = true;
    }

    /// <summary>
    /// Does nothing when ToOpen is null. The Volume-name check for ToClose runs after the one for
    /// ToOpen, so closing a volume window clears the flag even when the target is also a volume
    /// window; showVolumeKeyCodeEventPop sets it again after calling here.
    /// </summary>
    private void SwitchPopupWindow(GameObject ToClose, GameObject ToOpen, PopupManager.AnimationCompleteCallback cb = null, bool skipAnm = false){
		if (ToOpen == null)
			return ;

		if (ToOpen.name.IndexOf ("Volume") != -1) {
			
			isVolumeWindowShowed = true;
		}

		if (ToClose != null) {
			if (ToClose.name.IndexOf ("Volume") != -1) {
			
				isVolumeWindowShowed = false;
			}
			
			// Every caller passes _popupWindow as ToClose, so this deactivates the same object
			// that is closed next; the open call gets true when a popup was just closed and false
			// otherwise.
			_popupWindow.SetActive (false);
			GetComponentInParent<LauncherApp> ().ClosePopup (ToClose, null, true);
			// The completion callback asks LauncherApp to show its current page again, after
			// OnSettingClick hid all pages.
			_popupWindow = GetComponentInParent<LauncherApp> ().OpenModalPopup (ToOpen, true, () => { MonoBehaviourSingleton<LauncherApp>.Instance.TryShowCurrentPage (); });
		} else {
			_popupWindow = GetComponentInParent<LauncherApp> ().OpenModalPopup (ToOpen, false, () => { MonoBehaviourSingleton<LauncherApp>.Instance.TryShowCurrentPage (); });
		}
	}
	
	protected void entryClean(){
        // Opens no popup; the native call handles the cleanup.
        SolvodexJNI.OneClickRemoval();
	}

	private void showCleanedMemoryPop(MessageBase message)
	{
		CleanedMemoryMessage pMsg = (CleanedMemoryMessage)message;

		// Prefixes localized string 51421 to the reported size, e.g. a memorySize of 120 ends in
		// "120MB", and posts it as a tips notification.
		string labelText = LocalStrings.Instance().Get(51421) + pMsg.memorySize + "MB";
		GUIMessageCenter.GetInstance().PostGUIMessage(new MessagePopNotification(MessageType.POP_NOTIFICATION_TIPS,labelText, 2));
	}

	private void showVolumeKeyCodeEventPop(MessageBase message)
	{
		VolumeMessage pMsg = (VolumeMessage)message;

		// If the volume popup is current, only its image is refreshed with the value rescaled by
		// Solvodex_AdjustRange; otherwise the volume popup is opened and the flag is set.
		if (isVolumeWindowShowed && _popupWindow != null) {

			_popupWindow.GetComponent<VolumeWindow>().updateVolumeImage(SolvodexMathfUtils.Solvodex_AdjustRange(pMsg.value, 150, 100));

		} else {

			SwitchPopupWindow (_popupWindow, volumeWindow);
			GetComponentInParent<LauncherApp>().isFingerTouchEnabled = true;
			isVolumeWindowShowed = true;
		}

	}

    private void onSolvodexPointerModuleChange(MessageBase message)
    {
        InputManager.SwitchRaycastModule(this.gameObject, !DayDreamControllerAdaptor.isDayDreamModule);
    }

	private void DontDestroyVideoSource()
	{

        // We should Not maintain last video download status when we launch a new video.
        if(this.transform.parent.name != "ListWindow"){
            return;
        }

        // Each list scroll is told to keep its cache only if its instance exists.
        if (null != VidAppListScroll._instance) {
			VidAppListScroll._instance.DontClearCache ();
		}

		if (null != RanklistControl._intance) {

			RanklistControl._intance.DontClearCache ();
		}
	}
	
}
