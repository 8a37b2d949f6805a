/*
 * Locks the view by parenting this screen object to the center-eye camera anchor, so the screen
 * follows head movement, and unlocks it by restoring its saved world pose. The static IsLocking
 * flag is read elsewhere to switch the player UI into lock mode. StartLock and StopLock also
 * toggle cinema objects when the light is on, show or hide tips and the exit-lock button, change
 * the camera time-warp mode and set the setting bar's lock mode.
 */
using solvodex;
using UnityEngine;

public class ViewLockProcess : MonoBehaviourSingleton<ViewLockProcess>
{

	GameObject _center;
	/// <summary>
	/// Finds the center-eye anchor by path on first use and caches it.
	/// </summary>
	GameObject center
	{
		get
		{
			if (_center == null)
			{
				_center = GameObject.Find("UI/SolvodexCameraRig/TrackingSpace/CenterEyeAnchor");
			}
			return _center;
		}
	}

	Quaternion OriginRotation;
	Vector3 OriginPosition;

	public static bool IsLocking = false;
	public GameObject TipsWindow;

	void Start()
	{
		SolvodexUIUtils.SetGeneralZTestMode(this.gameObject, GUIZTestMode.Always);
	}


	/// <summary>
	/// Sets IsLocking only after the UI is turned off and StopLock is registered on the back key.
	/// The offset is added to the screen position after it is placed in front of the camera.
	/// </summary>
	public void StartLock(Vector3 offset = default(Vector3))
	{
		CinemaAmbientLightManager.Instance.StopAllAnimation();

		if (SwitchLight.Instance.IsLightOn)
		{
			CinemaObjSwitchManager.Instance.SwitchAllObj(false);
		}

		MakeScreenFollowCamera(offset);
		CinemaTipsManager.Instance.ShowTips(LocalStrings.Instance().Get(51433), 3000, true);
		TurnOffUI();
		InputMessageCenter.Instance.PostBackKeyHandler(InputHandlerType.BackKey, StopLock);
		IsLocking = true;
		SwitchSettingbarLockMode(true);

		VideoExpansionBar.Instance.ShowExitLockBtn();
	}

	#region 关闭视角锁定
	/// <summary>
	/// Returns false when no lock is active, so a repeated back key does nothing. It also closes
	/// the lock play/pause buttons and reapplies the curtain ratio.
	/// </summary>
	public bool StopLock()
	{
		if (!IsLocking)
		{
			return false;
		}
		if (SwitchLight.Instance.IsLightOn)
		{
			CinemaObjSwitchManager.Instance.SwitchAllObj(true);
		}

		MakeScreenBeFree();
		VideoExpansionBar.Instance.HideExitLockBtn();
		CinemaTipsManager.Instance.HideTips();
		VideoUIManager.Instance.TryCloseLockPlayPauseBtns();
		IsLocking = false;
		SwitchSettingbarLockMode(false);

		CurtainManager.Instance.SetCurtainRatio(MediaPlayerAdapter.Instance.RatioType);

		return true;
	}
	#endregion

	/// <summary>
	/// Saves the world pose first so MakeScreenBeFree can restore it. It keeps the current distance
	/// from the eye: at distance 10 with the eye at the origin looking along +z, the screen moves
	/// to (0,0,10) plus offset and faces the gaze direction.
	/// </summary>
	void MakeScreenFollowCamera(Vector3 offset)
	{
		OriginRotation = transform.rotation;
		OriginPosition = transform.position;

		transform.SetParent(center.transform, true);
		float distance = Vector3.Distance(center.transform.position, transform.position);
		transform.position = center.transform.position + center.transform.forward * distance + offset;
		transform.rotation = Quaternion.LookRotation(center.transform.forward,center.transform.up);

		SolvodexCameraRig.FindDevice().SetTimeWrapMode(CameraTimeWrap.Manual);
	}

	/// <summary>
	/// Restores the saved world pose after detaching, ends with no parent, switches time-warp back
	/// to Loop and recenters the camera rig.
	/// </summary>
	void MakeScreenBeFree()
	{
		transform.SetParent(null, true);
		transform.rotation = OriginRotation;
		transform.position = OriginPosition;
		transform.SetParent(GameObject.Find("CinemaGeneralManager").transform, true);
		transform.SetParent(null, true);
		SolvodexCameraRig.FindDevice().SetTimeWrapMode(CameraTimeWrap.Loop);
		SolvodexCameraRig.FindDevice().Recenter();

	}


	void TurnOffUI()
	{
		VideoUIManager.Instance.TryTurnOffExpansionBarAndSettingUI(false);
	}

	/// <summary>
	/// Leaves panorama setting bars, and the case with no active bar, out of lock mode.
	/// </summary>
	void SwitchSettingbarLockMode(bool _lock)
	{
		VideoSettingBar bar = MediaPlayerAdapter.Instance.currentActiveSettingBar;

		if (bar == null || bar is PanoVideoSettingBar)
		{
			return;
		}
		bar.SwitchToLockMode(_lock);
	}
}
