/*
 * Shows one tutorial page that moves on when a listed controller button is released or a touch
 * gesture occurs. The skip button closes the whole tutorial. Both actions go through the parent
 * tutorial manager.
 */
using UnityEngine;
using solvodex;

public class ControllerTutorial : MonoBehaviour {
	public SolvodexUISimpleButton skip;
	private SolvodexControllerTutorial _solvodexTutorialManager;

	void Start () {
		skip.OnClick = OnClickSkip;
		// Pages are created as children of the manager, so the manager is read from the direct
		// parent.
		_solvodexTutorialManager = transform.parent.GetComponent<SolvodexControllerTutorial> ();
	}
		

	void Update () {
		if (AnykeyPressed ()) {
			_solvodexTutorialManager.SwitchNextTutorialWindow ();
		}
	}

	void OnClickSkip(){
		_solvodexTutorialManager.Close ();
	}
	private bool  AnykeyPressed()
	{
		return	DayDreamControllerAdaptor.AppButtonUp || DayDreamControllerAdaptor.HomeButtonUp 
			|| DayDreamControllerAdaptor.ReturnButtonUp || DayDreamControllerAdaptor.TriggerButtonUp || DayDreamControllerAdaptor.TouchGestureDown
			|| DayDreamControllerAdaptor.TouchGestureUp || DayDreamControllerAdaptor.TouchGestureLeft || DayDreamControllerAdaptor.TouchGestureRight;
	}
}
