/*
 * Wires every child of this object as a key whose clicks send their value to the parent
 * KeyboardManager's input manager.
 */
using UnityEngine;

public class KeysManager : MonoBehaviour
{
	GameObject[] keys;
	KeyboardManager keyboardManager;
	string[] keyNames;
	int keyNum;

	// Use this for initialization
	void Start ()
	{
		//Collect keys and set their click event
		keyNum = transform.childCount;
		keys = new GameObject[keyNum];
		keyboardManager = GetComponentInParent<KeyboardManager> ();
		for (int i = 0; i < keyNum; i++) {
			keys [i] = transform.GetChild (i).gameObject;
			// Each child needs a key component, and OnClick is assigned before Compose runs.
			keys [i].GetComponent<key> ().OnClick = OnKeyClick;
			keys [i].GetComponent<key> ().Compose ();
		}
	}

	protected void OnKeyClick(string value){
		keyboardManager.keyboardInputManager.InputText (value);
	}
}
