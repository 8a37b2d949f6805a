/*
 * Switches this settings bar between its UDVideo and HDSDVideo child groups, keeping exactly one
 * of the two active.
 */
using UnityEngine;

public class OnlineVideoSettingBar : VideoSettingBar
{
	#region SwitchBluray
	public void SwitchToBlurayMode(bool tobeBluRay)
	{
		transform.Find("UDVideo").gameObject.SetActive(tobeBluRay);
		transform.Find("HDSDVideo").gameObject.SetActive(!tobeBluRay);
	}
	#endregion
}
