/*
 * Shows battery state and a clock on the sibling SystemCenterUI. A native battery callback wraps
 * its values in a BatteryMessage posted through GUIMessageCenter, and BatteryChangedProcess
 * receives it and calls SetBatteryIcon. Start registers the callback and handler and then reads
 * the initial level and status directly. Update rebuilds the time text every frame and assigns it
 * only when it differs.
 */
using UnityEngine;
using solvodex;
using System;

public class BatteryMessage : MessageBase
{
	public int level;
	public int status;
	public int plugged;


	public BatteryMessage()
	{
		level = 0;
		status = 0;
		plugged = 0;
	}

	public BatteryMessage(int _level, int _status, int _plugged)
	{
		level = _level;
		status = _status;
		plugged = _plugged;
	}
}

public class SystemCenter : MonoBehaviour
{
	private const int BATTERY_STATUS_CHARGING = 2;

	private	SystemCenterUI	center;
	
	/// <summary>
	/// Kept in a field so the delegate handed to SolvodexJNI stays referenced for as long as this
	/// component lives.
	/// </summary>
	private	SolvodexJNI.CSBatteryCallback	_CSBatteryCallback;

	public Texture[] BatteryLevel;
	public Texture[] ChargeState;

	private int CurrentBatteryLevel = -1;

	private void BatteryCallback(int level, int status, int pluggeed)
	{
		BatteryMessage batteryMessage = new BatteryMessage(level, status, pluggeed);
		batteryMessage.messageID = MessageType.BATTERY_CHANGED;
		GUIMessageCenter.GetInstance().PostGUIMessage(batteryMessage);
	}

	void BatteryChangedProcess(MessageBase _message)
	{
		BatteryMessage pMsg = (BatteryMessage) _message;
		int l = pMsg.level;
		int s = pMsg.status;

		SetBatteryIcon(l, s);
	}

	void Awake()
	{
		// Replaces any inspector-assigned arrays with textures loaded from Resources as Center0 to
		// Center4 and Charge0 to Charge1.
		BatteryLevel = new Texture[5];
		ChargeState = new Texture[2];
		
		for (int i = 0; i != 5; ++i)
		{
			BatteryLevel[i] = (Texture) Resources.Load("Common/Center/Center" + i.ToString());
		}

		for (int i = 0; i != 2; ++i)
		{
			ChargeState[i] = (Texture) Resources.Load("Common/Center/Charge" + i.ToString());	
		}

		center = this.transform.GetComponent<SystemCenterUI>();
	}
	
	// Use this for initialization
	void Start ()
	{
		_CSBatteryCallback = BatteryCallback;
		SolvodexJNI.SetBatteryCallback(_CSBatteryCallback);
		GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.BATTERY_CHANGED, BatteryChangedProcess);
		InitBattery();
	}
	
	void InitBattery()
	{
		int level = SolvodexJNI.GetBatteryLevel();
		int status = SolvodexJNI.GetBatteryStatus();

		SetBatteryIcon(level, status);
	}

	void OnDestroy()
	{
		GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.BATTERY_CHANGED, BatteryChangedProcess);
	}

	
	void SetBatteryIcon(int _level, int _status)
	{
		// Buckets the percentage in steps of 20, e.g. 57 gives 2, 100 gives 5 and is clamped to 4,
		// and anything below 20 gives 0; the icon is reassigned only when the bucket changes.
		int _batteryLevel = Mathf.Clamp(_level / 20, 0, 4);

		if (CurrentBatteryLevel != _batteryLevel) {

			CurrentBatteryLevel = _batteryLevel;
			center.CenterImage = BatteryLevel[CurrentBatteryLevel];

		}

		// Charging shows ChargeState[0]; otherwise the lowest bucket shows ChargeState[1], and
		// both cases use the same text offsets. Any other state hides the charge image and moves
		// the battery and percentage text to other vertical offsets.
		if (_status == BATTERY_STATUS_CHARGING) {
			
			center._TimeText.UVRect.y = 0.51f;
			center._BatteryText.UVRect.y = 0.365f;
			center._Percentage.UVRect.y = 0.42f;
			center._ChargeImage.Enabled = true;
			center._ChargeImage.texture = ChargeState [0];
			
			center.MarkContentDirty (true);
			
		} else if (_batteryLevel==0) {
			
			center._TimeText.UVRect.y = 0.51f;
			center._BatteryText.UVRect.y = 0.365f;
			center._Percentage.UVRect.y = 0.42f;
			center._ChargeImage.Enabled = true;
			center._ChargeImage.texture = ChargeState [1];
			center.MarkContentDirty (true);

		} else{

			center._ChargeImage.Enabled = false;
			center._TimeText.UVRect.y = 0.51f;
			center._BatteryText.UVRect.y = 0.33f;
			center._Percentage.UVRect.y = 0.39f;
			center.MarkContentDirty (true);
		}

		// Localized string 12395 followed by a space and the raw level; it is assigned only when
		// changed, because each assignment marks the slate dirty.
		string newBatteryText = LocalStrings.Instance ().Get (12395) + " " + _level.ToString ();
		if (center.BatteryText != newBatteryText) {
			center.BatteryText = newBatteryText;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		int h = DateTime.Now.Hour;
		int m = DateTime.Now.Minute;


		// Zero-pads both parts, e.g. 9 h 5 min gives "09:05".
		string newTimeText = h.ToString ().PadLeft (2, '0') + ":" + m.ToString ().PadLeft (2, '0');

		if (center.TimeText != newTimeText) {

			center.TimeText = newTimeText;
		}
	}

}
