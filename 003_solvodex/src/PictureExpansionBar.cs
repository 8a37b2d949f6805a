/*
 * Shows a fold/unfold control set when the user looks at the ground and hides it again after three
 * seconds of real time, enabling the camera rig's gaze cursor only while the set is visible.
 * Unfolding reveals either the 2D button or the pano button, depending on whether the picture is
 * currently panoed, and both buttons forward their clicks to ExplorePicture. Unfolding, or
 * hovering over the unfold button, cancels the hide countdown; folding, or leaving that button,
 * restarts it.
 */
using UnityEngine;
using solvodex;
using System.Collections;

public class PictureExpansionBar : MonoBehaviourSingleton<PictureExpansionBar>
{
	public GameObject isPanoedButton;
	public GameObject is2DButton;
	public GameObject foldSet;
	public GameObject foldButton;
	public GameObject unfoldButton;
	private Transform CameraCenter;
	public Transform ExpansionBar;
	public GameObject GazeCurosr;
	private bool isfolded = true;

	private void Start()
	{
		MonoBehaviourSingleton<GazeCursor>.Instance.InitCursorAgain();
	}

	/// <summary>
	/// Always returns true. Unfolding shows only the button that switches to the other view mode,
	/// and folding hides both buttons.
	/// </summary>
	public bool SwitchExpansionBarFoldState(bool unfold)
	{
		foldButton.SetActive(unfold);
		unfoldButton.SetActive(!unfold);
		if (unfold)
		{
			if (MonoBehaviourSingleton<ExplorePicture>.Instance.isPicturePanoed())
			{
				is2DButton.SetActive(unfold);
			}
			else
			{
				isPanoedButton.SetActive(unfold);
			}
		}
		else
		{
			is2DButton.SetActive(unfold);
			isPanoedButton.SetActive(unfold);
		}

		if (unfold)
		{
			StopAllCoroutines();
		}
		else
		{
			reCountdownCloseFoldUnfoldSet();
		}

		return true;
	}

	private IEnumerator closeExtensionBarAfterS(float seconds)
	{
		yield return new WaitForSecondsRealtime(seconds);
		HidefoldUnfoldSet();
	}

	public bool HidefoldUnfoldSet()
	{
		// Returns false and does nothing when the set is already hidden.
		if (!foldSet.activeSelf)
			return false;

		foldSet.SetActive(false);
		GameObject.Find("UI/SolvodexCameraRig").GetComponent<GazeCursor>().enabled = false;

		return true;
	}

	private void Update()
	{
		// Runs every frame while the user looks down, but ShowFoldUnfoldSet returns early while
		// the set is visible, so placement and the countdown restart only once the set has been
		// hidden again.
		if (InputAdaptor.IsLookingGround)
		{
			ShowFoldUnfoldSet();
		}
	}

	public bool ShowFoldUnfoldSet()
	{
		if (foldSet.activeSelf)
			return false;

		foldSet.SetActive(true);
		// A flat picture puts the bar at a fixed spot below and ahead; a panoed picture places it
		// facing the camera center.
		if (!MonoBehaviourSingleton<ExplorePicture>.Instance.isPicturePanoed())
		{
			ExpansionBar.localPosition = new Vector3(0f, -145f, 145f);
			ExpansionBar.localRotation = new Quaternion(0f, 0f, 0f, 0f);
		}
		else
		{
			SolvodexUIUtils.SetForwardAndFaceRotation(ExpansionBar, CameraCenter, Vector3.zero, -1f);
		}
		reCountdownCloseFoldUnfoldSet();
		GameObject.Find("UI/SolvodexCameraRig").GetComponent<GazeCursor>().enabled = true;

		return true;
	}
	# region solvodex override
	protected override void InitComponents()
	{
		base.InitComponents();
		unfoldButton.GetComponent<SolvodexUISimpleButton>().OnClick += () => { SwitchExpansionBarFoldState(true); };
		unfoldButton.GetComponent<SolvodexUISimpleButton>().OnEnter += StopAllCoroutines;
		unfoldButton.GetComponent<SolvodexUISimpleButton>().OnExit += reCountdownCloseFoldUnfoldSet;
		foldButton.GetComponent<SolvodexUISimpleButton>().OnClick += () => { SwitchExpansionBarFoldState(false); };
		isPanoedButton.GetComponent<SolvodexUISimpleButton>().OnClick += () => { MonoBehaviourSingleton<ExplorePicture>.Instance.onClickPanoed(); };
		is2DButton.GetComponent<SolvodexUISimpleButton>().OnClick += () => { MonoBehaviourSingleton<ExplorePicture>.Instance.onClick2D(); };
		// CameraCenter is assigned only here, so a panoed placement in ShowFoldUnfoldSet depends
		// on InitComponents having run.
		CameraCenter = GameObject.Find("UI/SolvodexCameraRig/TrackingSpace/CenterEyeAnchor").transform;
	}
	# endregion
	private void reCountdownCloseFoldUnfoldSet()
	{
		// Stopping first leaves at most one hide countdown pending. WaitForSecondsRealtime keeps
		// counting even when the time scale is zero.
		StopAllCoroutines();
		StartCoroutine(closeExtensionBarAfterS(3));
	}

}
