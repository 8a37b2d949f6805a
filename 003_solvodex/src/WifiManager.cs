/*
 * Shared Wi-Fi settings logic for a poster window. Device status messages arrive through
 * GUIMessageCenter, first go to subclasses through WifiStateChanged, then drive list refreshes,
 * clearing, or a new password prompt. RefreshList copies the native scan results into _listItems
 * and raises RefreshWifiList so the subclass can redraw. Item clicks lead to a saved-network
 * confirm popup, a password prompt, or a direct open connect. The whole flow shares _curData (the
 * selected network) and _isConnnecting. Handlers are attached in OnEnable and removed in
 * OnDisable, and Start must run before any status message, because it creates _listItems.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using solvodex;

public abstract class WifiManager : PosterWindow {

	/*wifi state change msg*/
	public delegate void OnWifiStateChanged (MessageWifiStatus msg);
	public event OnWifiStateChanged WifiStateChanged;

	public delegate void OnRefreshWifiList ();
	public event OnRefreshWifiList RefreshWifiList;

	/// <summary>
	/// RSSI bounds in dBm for the signal-level scale.
	/// </summary>
	private static int MIN_RSSI = -100;
	private static int MAX_RSSI = -55;

	public GameObject InputPSWWindow_Prefab;
	public GameObject ConfirmWindow_Prefab;
	protected List<WIFI_ITEM> _listItems;
	protected WifiItemData _curData; // current select ssid for connection
	protected GameObject _inputPSWWindow = null;
	protected int _wifinum;
	protected bool _isConnnecting = false;

	protected virtual void OnEnable () {
		GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.WIFI_STATUS_CALLBACK, OnWifiStatus);
		WifiStateChanged += WifiStateChangedHandler;
		RefreshWifiList += RefreshListHandler;
	}

	protected override void Start()
	{
		base.Start ();
		_listItems = new List<WIFI_ITEM> ();
		RefreshList (string.Empty);
	}		

	protected abstract void WifiStateChangedHandler(MessageWifiStatus msg);

	protected abstract void RefreshListHandler();

	/// <summary>
	/// Level 3 gives the full icon and levels 1 and 2 the smaller ones; level 0 matches no branch
	/// and returns an empty string.
	/// </summary>
	protected string GetWifiStateIcon(string cap, int nRSSI)
	{
		string icon = string.Empty;
		int level = calculateSignalLevel(nRSSI);
		if (IsNeedPassWord (cap)) {
			if (level == 3 || level == 4)
				icon = "icon_wifi_sec_3";
			if (level == 2)
				icon = "icon_wifi_sec_2";
			if (level == 1)
				icon = "icon_wifi_sec_1";
		} else {
			if (level == 3 || level == 4)
				icon = "icon_wifi3";
			if (level == 2)
				icon = "icon_wifi2";
			if (level == 1)
				icon = "icon_wifi1";
		}
		return icon;
	}

	/**
	 * Calculates the level of the signal. This should be used any time a signal
	 * is being shown.
	 *
	 * @param rssi The power of the signal measured in RSSI.
	 * @return A level of the signal, given in the range of 0 to numLevels-1 (both inclusive).
	 */
	private int calculateSignalLevel(int rssi) {
		// Values at or below -100 give 1 and values at or above -55 give 3; in between the value
		// is scaled linearly and truncated, so -80 gives (20 * 3 / 45) = 1, -60 gives 2, and -99
		// gives 0.
		int numLevels = 4;
		if (rssi <= WifiManager.MIN_RSSI) {
			return 1;
		} else if (rssi >= WifiManager.MAX_RSSI) {
			return numLevels - 1;
		} else {
			float inputRange = (WifiManager.MAX_RSSI - WifiManager.MIN_RSSI);
			float outputRange = (numLevels - 1);
			return (int)((float)(rssi - WifiManager.MIN_RSSI) * outputRange / inputRange);
		}
	}

	private bool IsNeedPassWord(string label)
	{
		// A null or empty capability string counts as an open network.
		if (string.IsNullOrEmpty (label))
			return false;
		if (label.IndexOf ("PSK") != -1)
			return true;
		if (label.IndexOf ("EAP") != -1)
			return true;
		if (label.IndexOf ("WEP") != -1)
			return true;
		return false;
	}
		
	private void OnWifiStatus(MessageBase message)
	{
		MessageWifiStatus msg = (MessageWifiStatus)message;
		// Subclasses see each status before the list is refreshed or cleared below.
		if (WifiStateChanged != null)
		{
			WifiStateChanged (msg);		
		}		
		switch((WifiActions)msg.state)
		{           
		case WifiActions.STATE_CONNECTED: 
			if(_isConnnecting)
				_isConnnecting = false;
			RefreshList(string.Empty);
			break;            
		case WifiActions.STATE_SCANING_RESULT: 
			RefreshList(string.Empty);
			break;                
		case WifiActions.STATE_CONNECT_IGNORED_ISCONNECTING:
			break;
		case WifiActions.STATE_AUTH_FAILED:
			// A password prompt is reopened only for a connect that this window started.
			if (_isConnnecting) {
				_isConnnecting = false;
				ShowInputPSW();
			}
			break;
		case WifiActions.STATE_DISABLE:
			ClearList();
			break;
		case WifiActions.STATE_SCANING:
			RefreshList(string.Empty);
			break;
		}
	}

	protected abstract void ClearList ();

	protected void OnItemClick(WifiItemData data)
	{
		// Keeps the name of the previous selection, so a repeat click on the network that is still
		// connecting can be detected.
		string key = _curData.name;
		_curData = data;
		if (SolvodexJNI.IsKeySaved (data.name)) {
			YesNoData param = new YesNoData ();
			// The confirm button label is the same (42001) for the connected network and for a
			// repeat click on the one being connected; any other saved network gets 51414.
			if (data.name != GetConnectedWifiName ()) {
				if (_isConnnecting && key == data.name){
					param.yes = LocalStrings.Instance().Get(42001);
				}
				else{
					param.yes = LocalStrings.Instance().Get(51414);
				}
			} else {
				param.yes = LocalStrings.Instance().Get(42001);
			}
			param.no = LocalStrings.Instance().Get(51415);
			param.title = data.name; 
			param.showtime = 30000;
			param.icontype = Icon_Type.No_Icon;
			param.onclick = OnConnectPopClick;
			Vector3 position = new Vector3 (0, 0, 0);
			Quaternion quator=new Quaternion();
			quator= Quaternion.Euler(0, 0, 0);
			Debug.LogFormat("data name [{0}], connected name [{1}]", data.name, GetConnectedWifiName());
			transform.GetComponentInParent<LauncherApp> ().OpenPopupYesNo (ConfirmWindow_Prefab, position, quator, param, false, null);
		} else {
			if (IsNeedPassWord (data.capabilities)) {
				// The close callback clears the reference so that ShowInputPSW can open a new
				// prompt later.
				_inputPSWWindow = transform.GetComponentInParent<LauncherApp>().OpenModalPopup(InputPSWWindow_Prefab, false, delegate 
					{_inputPSWWindow = null;});
				InputPSWWindow win = (InputPSWWindow)_inputPSWWindow.GetComponentInChildren<PosterWindow>();
				win.GetWifiPSW += OnGetPSW;
			} else {
				// Open networks connect straight away with an empty password.
				SolvodexJNI.WifiConnect (data.name, string.Empty, data.capabilities);
			}
		}
	}

	private void OnConnectPopClick(bool yesno)
	{
		if (yesno) {
			// A second connect is not sent while one is still pending.
			if (!_isConnnecting) {
				if(SolvodexJNI.WifiConnectSaved (_curData.name, string.Empty, _curData.capabilities))
					_isConnnecting = true;
			}
		} else {
			if (SolvodexJNI.WifiForget (_curData.name)) {
				if(_isConnnecting)
					_isConnnecting = false;
			}
		}
		// Refreshes after either choice, so a forgotten network drops out or a new state shows up.
		RefreshList (string.Empty);
	}

	protected void OnGetPSW(string str)
	{
		MonoBehaviourSingleton<InputMessageCenter>.Instance.HandlePopMessage();
		_inputPSWWindow = null;
		// A failed connect call reopens the prompt with an error; success waits for a status
		// message.
		if (SolvodexJNI.WifiConnect (_curData.name, str, _curData.capabilities)) {
			_isConnnecting = true;
		} else {
			ShowInputPSW ();
		}
	}

	private void ShowInputPSW()
	{
		// At most one password prompt is kept open at a time.
		if (_inputPSWWindow == null) {
			_inputPSWWindow = transform.GetComponentInParent<LauncherApp> ().OpenModalPopup (InputPSWWindow_Prefab, false, delegate 
				{
					_inputPSWWindow = null;
				});
			InputPSWWindow win = (InputPSWWindow)_inputPSWWindow.GetComponentInChildren<PosterWindow> ();
			win.GetWifiPSW += OnGetPSW;
			win.ShowErrText (LocalStrings.Instance().Get(51425));
		}
	}

	protected void RefreshList(string strConnectedName)
	{
		// The scan list is read from the device on every refresh; its entries lie back to back.
		_listItems.Clear ();
		_wifinum = SolvodexJNI.GetWifiScanResultNumber ();
		int size = Marshal.SizeOf (typeof(WIFI_ITEM));
		// At least one element is allocated, so the buffer is never zero-sized when the count is
		// 0.
		IntPtr buf = Marshal.AllocHGlobal (size * Math.Max (_wifinum, 1));
		SolvodexJNI.GetWifiScanList (buf);
		for (int i = 0; i < _wifinum; i++)
			_listItems.Add ((WIFI_ITEM)Marshal.PtrToStructure (new IntPtr (buf.ToInt64 () + size * i), typeof(WIFI_ITEM)));
		// The native buffer is released after the entries are copied into managed structs.
		Marshal.FreeHGlobal (buf);
		// Subscribers redraw from _listItems and _wifinum, both already up to date here.
		if (RefreshWifiList != null)
		{
			RefreshWifiList ();		
		}
	}

	protected virtual void OnDisable()
	{
		GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.WIFI_STATUS_CALLBACK, OnWifiStatus);
		WifiStateChanged -= WifiStateChangedHandler;
		RefreshWifiList -= RefreshListHandler;
	}

	private string GetConnectedWifiName()
	{
		IntPtr name = SolvodexJNI.GetConnectedWifiName ();
		// The native string is copied into a managed string before the pointer is released.
		string connected = Marshal.PtrToStringAnsi (name);
		SolvodexJNI.ReleasePointerMemory (name);
		return connected;
	}
}
