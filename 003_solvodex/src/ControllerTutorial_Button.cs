/*
 * Tutorial page that waits for one control, chosen by the three flags: a recenter, an app-button
 * release or a return-button release. When that control fires, the page destroys the calibration
 * mark if it is set and asks the parent manager for the next page. While the home flag is set and
 * the mark still exists, the mark is kept in front of the head camera every frame.
 */
using UnityEngine;
using solvodex;

public class ControllerTutorial_Button : MonoBehaviour {
    public SolvodexUISimpleButton skip;
	public bool homeButton;
	public bool appButton;
	public bool returnButton;
	public GameObject calibrationMark;
	private SolvodexControllerTutorial _solvodexTutorialManager;
	private GameObject _center;

    void Start () {
        skip.OnClick = OnClickSkip;
		_center = GameObject.Find ("UI/SolvodexCameraRig/TrackingSpace/CenterEyeAnchor");
		_solvodexTutorialManager = transform.parent.GetComponent<SolvodexControllerTutorial> ();
    }

    void Update () {
		if ((homeButton && DayDreamControllerAdaptor.Recentered) || (appButton && DayDreamControllerAdaptor.AppButtonUp)||(returnButton&&DayDreamControllerAdaptor.ReturnButtonUp)) {
			if (calibrationMark != null) {
				Destroy (calibrationMark);
			}
			_solvodexTutorialManager.SwitchNextTutorialWindow ();
		}
		if (homeButton && calibrationMark != null) {
			MakeScreenFollowCamera ();
		}
    }

    void OnClickSkip(){
		Destroy (calibrationMark);
		_solvodexTutorialManager.Close ();
    }

	private void MakeScreenFollowCamera(){
		calibrationMark.transform.SetParent (_center.transform,true);
		// Keeps the mark's current distance from the camera but moves it onto the camera's forward
		// axis and faces it the same way, so it stays centred in view.
		float distance = Vector3.Distance (_center.transform.position, calibrationMark.transform.position);
		calibrationMark.transform.position = _center.transform.position + _center.transform.forward * distance;
		calibrationMark.transform.rotation =  Quaternion.LookRotation(_center.transform.forward, _center.transform.up);
	}
}
