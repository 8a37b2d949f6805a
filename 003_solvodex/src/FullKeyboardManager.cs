/*
 * Shows the child KeyboardFlat object whenever the keyboard is awakened, and hides it on turn-off
 * only when AutoClose is set.
 */
using UnityEngine;
using solvodex;

public class FullKeyboardManager : KeyboardManager {
	private GameObject keyboardFlat;
	public void OnEnable()
	{
		keyboardFlat = transform.Find("KeyboardFlat").gameObject;
	}

	public override void AwakeKeyboard(GameObject source)
	{
		base.AwakeKeyboard(source);
		keyboardFlat.SetActive(true);
	}

	public override void TurnOffKeyboard(bool needSendDate)
	{
		base.TurnOffKeyboard(needSendDate);

		if (!AutoClose)
			return;

		keyboardFlat.SetActive(false);
	}
}
