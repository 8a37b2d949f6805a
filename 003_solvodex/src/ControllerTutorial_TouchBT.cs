/*
 * Tutorial page for up and down swipes. An up swipe starts a coroutine that moves the fish up
 * until its local y passes 45, then swaps Text1 for Text2. A down swipe then moves it down until y
 * falls below -100 and sets the done flag. From then on, Update asks the manager for the next
 * page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using solvodex;

public class ControllerTutorial_TouchBT : MonoBehaviour {
    public SolvodexUISimpleButton skip;
    public GameObject fish;
    public int speed;
	private SolvodexControllerTutorial _solvodexTutorialManager;
	/// <summary>
	/// False while an up swipe is awaited; true once the upward leg has finished and a down swipe
	/// is awaited.
	/// </summary>
	private bool _fishAnimaPause;
	private bool _fishAnimaDone;
	private SolvodexUIText _text1,_text2;
		
    void Start () {
        skip.OnClick = OnClickSkip;
		_fishAnimaPause = false;
		_fishAnimaDone = false;		
		_text1 = transform.Find("Panel/Text1").GetComponentInChildren<SolvodexUIText> ();
		_text2 = transform.Find("Panel/Text2").GetComponentInChildren<SolvodexUIText> ();
		_solvodexTutorialManager = transform.parent.GetComponent<SolvodexControllerTutorial> ();
    }
		
    void Update () {
		if ((DayDreamControllerAdaptor.TouchGestureUp && !_fishAnimaPause) || (DayDreamControllerAdaptor.TouchGestureDown && _fishAnimaPause)) {
			StartCoroutine (FishAnimaStart ());
		}	
		if (_fishAnimaDone == true ) {
			_solvodexTutorialManager.SwitchNextTutorialWindow ();
		}	
    }

    void OnClickSkip(){
		_solvodexTutorialManager.Close ();
    }
	IEnumerator FishAnimaStart(){
		if (_fishAnimaPause == false) {
			while (fish.transform.localPosition.y<=45) {
				fish.transform.Translate (Vector3.up * Time.deltaTime*speed);
				yield return 0;
			}
			_fishAnimaPause = true;
			_text1.gameObject.SetActive (false);
			_text2.gameObject.SetActive (true);
		} else {
			while (fish.transform.localPosition.y>=-100) {
				fish.transform.Translate (Vector3.down * Time.deltaTime*speed);
				yield return 0;
			}
			_fishAnimaPause = false;
			_fishAnimaDone = true;
		}

	}
}
