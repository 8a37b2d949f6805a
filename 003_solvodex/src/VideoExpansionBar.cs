/*
 * Runs a gaze-driven control bar for video playback. Update shows the fold/unfold set whenever the
 * user looks at the ground, unless the view is calibrating or locked. Showing the set registers a
 * back-key handler that hides it and starts a three-second realtime countdown to hide it again.
 * Unfolding asks VideoUIManager to open the settings UI, reveals the return, recenter and fold
 * buttons, and stops the countdown. A separate exit-lock button is detached from this object while
 * the view is locked and follows the camera until it is hidden. InitComponents must run first,
 * because every other member uses the child objects it finds.
 */
using UnityEngine;
using System.Collections;
using solvodex;

public class VideoExpansionBar : MonoBehaviourSingleton<VideoExpansionBar>{

	private GameObject foldUnfoldSet;
	private GameObject returnBtn;

	private GameObject foldBtn;
	private GameObject unFoldBtn;
	private GameObject recenterBtn;	
	private GameObject exitLockBtn;
	private Coroutine autoShowExitLockBtn = null;
	private Coroutine closeCountdown = null;
	private float lookGroundTime;

	/// <summary>
	/// True while the set is hidden; whether the bar is unfolded is tracked separately by the
	/// return button's active state.
	/// </summary>
	public bool FoldUnfoldSetDisappeared{
		get{
			return !foldUnfoldSet.activeSelf;
		}
	}

	// Update is called once per frame
	void Update () {
		if(!InputAdaptor.IsLookingGround)
			return;
		if(MonoBehaviourSingleton<VRViewCalibrator>.Instance.IsCalibrating)
			return;
		if (ViewLockProcess.IsLocking)
			return;

		ShowFoldUnfoldSet ();
	}

	public bool SwitchExpansionBarFoldState(bool unfold){
		// The return button's active state serves as the current unfold state, so asking for the
		// state already shown returns false without touching the UI.
		if (returnBtn.activeSelf == unfold) {
			return false;
		}
		else if (!(MonoBehaviourSingleton<VideoUIManager>.Instance.SwitchSettingUI (unfold))){
			return false;
		}
		else {
			returnBtn.SetActive (unfold);
			recenterBtn.SetActive (unfold);
			foldBtn.SetActive (unfold);
			unFoldBtn.SetActive (!unfold);
			if (!unfold)
				reCountdownCloseFoldUnfoldSet ();
			else
				StopAllCoroutines ();
			return true;
		}
	}

	IEnumerator closeExtensionBarAfterS(float seconds){
		// The active check runs only once, at start: an inactive set ends the coroutine at once,
		// and an active set is hidden after the wait, whatever happened meanwhile.
		if (foldUnfoldSet.activeSelf) {
			// Realtime waiting keeps the three seconds independent of Time.timeScale.
			yield return new WaitForSecondsRealtime (seconds);
			HidefoldUnfoldSet();
		}
	}


	public bool HidefoldUnfoldSet(){
		if (!foldUnfoldSet.activeSelf)
			return false;
		else {
			foldUnfoldSet.SetActive (false);
			return true;
		}
	}

	public bool ShowFoldUnfoldSet(){
		if (foldUnfoldSet.activeSelf || MonoBehaviourSingleton<VideoUIManager>.Instance.UIIsShowing)
			return false;
		else {
			foldUnfoldSet.SetActive (true);
			// Pressing back while the set is showing runs HidefoldUnfoldSet, whose bool result
			// reports whether there was anything to hide.
			MonoBehaviourSingleton<InputMessageCenter> .Instance.PostBackKeyHandler (
				InputHandlerType.Both,
				new InputHandler (HidefoldUnfoldSet)
			);
			MonoBehaviourSingleton<VideoUIManager> .Instance.SetUIFaceUser ();
			reCountdownCloseFoldUnfoldSet ();
			return true;
		}
	}

	public void ShowExitLockBtn(){
		// Detaching with worldPositionStays true keeps the button where it was, and the scale of 5
		// set next then equals its world scale.
		exitLockBtn.transform.SetParent (null,true);
		exitLockBtn.transform.localScale = new Vector3(5f,5f,5f);
		exitLockBtn.SetActive (true);
		// Resetting the timestamp here starts the three-second visibility window from the moment
		// the button is shown.
		lookGroundTime = Time.time;
		exitLockBtn.GetComponent<Canvas>().sortingOrder = 2;
		autoShowExitLockBtn = StartCoroutine (UpdateExitLockBtnPosiiton ());
	}

	public void HideExitLockBtn(){
		exitLockBtn.SetActive (false);
		// Reparenting returns the button under this bar so a later ShowExitLockBtn can detach it
		// again.
		exitLockBtn.transform.SetParent (transform);
		if (autoShowExitLockBtn != null) {
			StopCoroutine (autoShowExitLockBtn);
			autoShowExitLockBtn = null;
		}
	}

	IEnumerator UpdateExitLockBtnPosiiton(){
		var mainCamera = Camera.main.transform;
		
		// The loop ends on its own when the lock ends; HideExitLockBtn stops it sooner and clears
		// the stored reference.
		while (ViewLockProcess.IsLocking) {
			yield return new WaitForEndOfFrame ();
			if(exitLockBtn.activeInHierarchy)
			SolvodexUIUtils.SetForwardAndFaceRotation (
				exitLockBtn.transform, 
				mainCamera, 
				new Vector3 (0, -0.7f, 0),
				7000 
			);

			if (InputAdaptor.IsLookingGround) {
				lookGroundTime = Time.time;
				exitLockBtn.SetActive (true);
			}
			// Example: the user last looked at the ground at t=10 s; at t=13.1 s the gap of 3.1 s
			// exceeds 3 and the button hides, and it reappears once the user looks down again.
			if (Time.time - lookGroundTime > 3f) {
				exitLockBtn.SetActive (false);
			}
		}



	}

	protected override void InitComponents ()
	{
		base.InitComponents ();

		// Find paths are relative to this transform; a missing child makes .gameObject throw here.
		foldUnfoldSet = transform.Find ("FoldUnfold").gameObject;
		returnBtn = transform.Find ("ReturnBtn").gameObject;

		// Fold and UnFold sit under FoldUnfold, so hiding the set hides both of them.
		foldBtn = transform.Find ("FoldUnfold/Fold").gameObject;
		unFoldBtn = transform.Find ("FoldUnfold/UnFold").gameObject;
		recenterBtn = transform.Find ("Recenterbtn").gameObject;
		exitLockBtn = transform.Find ("ExitLockBtn").gameObject;

		unFoldBtn.GetComponent<SolvodexUISimpleButton> ().OnClick += () => {
			SwitchExpansionBarFoldState (true);
		};
		// Hovering the unfold button cancels the pending auto-hide, and leaving it (the OnExit
		// line below) starts a fresh three-second countdown.
		unFoldBtn.GetComponent<SolvodexUISimpleButton> ().OnEnter += () => {
			if (closeCountdown != null)
				StopCoroutine (closeCountdown);
		};
		unFoldBtn.GetComponent<SolvodexUISimpleButton> ().OnExit += reCountdownCloseFoldUnfoldSet;

		foldBtn.GetComponent<SolvodexUISimpleButton> ().OnClick += () => {
			SwitchExpansionBarFoldState (false);
		};

		returnBtn.GetComponent<SolvodexUISimpleButton> ().OnClick += MonoBehaviourSingleton<PlayerController>.Instance.ExitPlayerImmediately;

		recenterBtn.GetComponent<SolvodexUISimpleButton> ().OnClick += () => {
			MonoBehaviourSingleton<VRViewCalibrator> .Instance.CalibrateView (null);
		};

		// Clicking stops the view lock and turns the cursor state off; entering and leaving the
		// button turn it on and off.
		exitLockBtn.GetComponent<SolvodexUISimpleButton> ().OnClick += () => {
			MonoBehaviourSingleton<ViewLockProcess> .Instance.StopLock ();
			MonoBehaviourSingleton<CursorManager>.Instance.SetCursorState (false);
		};
		exitLockBtn.GetComponent<SolvodexUISimpleButton> ().OnEnter += () => {
			MonoBehaviourSingleton<CursorManager>.Instance.SetCursorState (true);
		};
		exitLockBtn.GetComponent<SolvodexUISimpleButton>().OnExit += ()=>{
			MonoBehaviourSingleton<CursorManager>.Instance.SetCursorState (false);
		};
	}
	
	void reCountdownCloseFoldUnfoldSet(){
		// Stopping the previous countdown leaves only one pending close, so each call restarts the
		// full three seconds.
		if (closeCountdown != null)
			StopCoroutine (closeCountdown);
		closeCountdown = StartCoroutine(closeExtensionBarAfterS(3f));
	}
}
