/*
 * Last tutorial page: releasing the app button closes the tutorial, and the replay button restarts
 * it from the first page through the parent manager.
 */
using UnityEngine;
using solvodex;

public class ControllerTutorial_Finish : MonoBehaviour {

	public SolvodexUISimpleButton replay;
	private SolvodexControllerTutorial _solvodexTutorialManager;

	void Start () {
		replay.OnClick = OnClickReplay;
		_solvodexTutorialManager = transform.parent.GetComponent<SolvodexControllerTutorial> ();
	}

	void Update () {
		if (DayDreamControllerAdaptor.AppButtonUp) {
			_solvodexTutorialManager.Close ();
		}
	}

	void OnClickReplay(){
		_solvodexTutorialManager.Replay ();
	}
}
