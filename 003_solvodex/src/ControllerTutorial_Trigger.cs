/*
 * Tutorial page for the trigger: clicking the sun moves to the next page, and skip closes the
 * tutorial. While the pointer is over the sun, its pulsing ScaleChange is turned off and its scale
 * reset to one. When the pointer leaves, the pulse is turned back on.
 */
using UnityEngine;
using solvodex;

public class ControllerTutorial_Trigger : MonoBehaviour {
    public SolvodexUISimpleButton sun;
    public SolvodexUISimpleButton skip;
	private SolvodexControllerTutorial _solvodexTutorialManager;

    void Start () {
        sun.OnClick = OnClickSun;
        skip.OnClick = OnClickSkip;
        sun.OnEnter = OnEnterSun;
		sun.OnExit = OnExitSun;
		_solvodexTutorialManager = transform.parent.GetComponent<SolvodexControllerTutorial> ();
    }

    void Update () {

    }

    void OnClickSkip(){
		_solvodexTutorialManager.Close ();
    }

	void OnClickSun(){
		_solvodexTutorialManager.SwitchNextTutorialWindow ();
	}

    void OnEnterSun(){
		sun.transform.localScale = new Vector3 (1, 1f, 1);
		transform.Find("Panel/Sun").GetComponent<ScaleChange> ().enabled = false;
    }

    void OnExitSun(){
		transform.Find("Panel/Sun").GetComponent<ScaleChange> ().enabled = true;
    }
}
