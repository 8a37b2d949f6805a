/*
 * Wi-Fi settings screen built on WifiManager, with EnhancedScroller showing one cell per scan
 * result. It connects the on/off buttons, the empty-list image and the page-turn control to the
 * base class's status and refresh events, and fills each cell from _listItems on demand. Start
 * wires the scroller delegate before calling base.Start, because the base's first RefreshList
 * already triggers a scroller reload.
 */
using UnityEngine;
using solvodex;
using EnhancedUI.EnhancedScroller;

public class WifiScrollControl : WifiManager, IEnhancedScrollerDelegate {

	public EnhancedScroller myScroller;
	public WifiSettingItem cellviewPrefab;
	private SolvodexUIRawImage _nodata;
	private PageTurn _pageTurn;
	private SolvodexUISimpleButton _offButton;
	private SolvodexUISimpleButton _onButton;

	/// <summary>
	/// Looked up on first use; at that point it is wired to OnChangePage and hidden, so page
	/// turning shows only when RefreshListHandler enables it.
	/// </summary>
	private PageTurn pageTurn
	{
		get {
			if (_pageTurn == null) {
				_pageTurn = GetComponentInChildren <PageTurn>(true);
				_pageTurn.OnPage = OnChangePage;
				_pageTurn.OnVisible(false);
			}
			return _pageTurn;		
		}
	}

	protected override void Start () {
		_nodata = transform.Find ("nodata").GetComponent<SolvodexUIRawImage> ();
		_nodata.enabled = false;
		_offButton = transform.Find("SwitchOffButton").GetComponent<SolvodexUISimpleButton>();
		_offButton.OnClick = OnClickSwitch;
		_onButton = transform.Find("SwitchOnButton").GetComponent<SolvodexUISimpleButton>();
		_onButton.OnClick = OnClickSwitch;

		// Only one of the two switch buttons is active, matching the device's current Wi-Fi state.
		_offButton.gameObject.SetActive (!SolvodexJNI.IsWifiEnable ());
		_onButton.gameObject.SetActive (SolvodexJNI.IsWifiEnable ());

		myScroller.Delegate = this;
		myScroller.ClearAll ();
		base.Start ();
	}

	protected override void ClearList ()
	{
		_listItems.Clear ();
		myScroller.ClearAll ();
	}

	protected override void WifiStateChangedHandler (MessageWifiStatus msg)
	{
		WifiActions action = (WifiActions)msg.state;
		switch(action)
		{           
		case WifiActions.STATE_CONNECT_IGNORED_ISCONNECTING: 
			// Uses the name from the message when it has one, else the current selection.
			if (!string.IsNullOrEmpty (msg.name))
				RefreshList (msg.name);
			else
				RefreshList (_curData.name);			
			break;                
		case WifiActions.STATE_DISABLE: 
			_offButton.gameObject.SetActive (true);
			_onButton.gameObject.SetActive (false);
			break;
		case WifiActions.STATE_SCANING:
			_offButton.gameObject.SetActive (false);
			_onButton.gameObject.SetActive (true);
			break;
		}
	}

	protected override void RefreshListHandler ()
	{
		// Reloads and scrolls back to the start, then shows page turning only when the list fills
		// more than one page.
		myScroller.ReloadData(0);
		if (myScroller.IsSingelPage()) {
			pageTurn.OnVisible(false);
		} else {
			pageTurn.OnVisible(true);
		}
		if (_wifinum == 0)
			_nodata.enabled = true;
		else
			_nodata.enabled = false;
	}

	private void OnChangePage (int index)
	{
		// 1 and -1 set forward and backward snap offsets; any other index snaps again with the
		// offsets already set.
		if (index == 1) {
			myScroller.snapWatchOffset = 1;
			myScroller.snapCellCenterOffset = 0f;
		} else if (index == -1) {
			myScroller.snapWatchOffset = -1;
			myScroller.snapCellCenterOffset = -1f;
		}
		myScroller.snapUseCellSpacing = true;
		myScroller.Snap ();
	}

	private void OnClickSwitch()
	{
		bool ret;
		// The state is read before WifiOnOff toggles it, so the buttons are set for the state that
		// results.
		if (SolvodexJNI.IsWifiEnable ()) {
			_offButton.gameObject.SetActive (true);
			_onButton.gameObject.SetActive (false);
			ClearList();			
			// Turning Wi-Fi off also clears the selected network, so no earlier choice carries
			// over.
			_curData.state = _curData.name = _curData.capabilities = _curData.key =  string.Empty;
			_pageTurn.OnVisible(false);
			_nodata.enabled = true;
		} else {
			_offButton.gameObject.SetActive (false);
			_onButton.gameObject.SetActive (true);
		}
		ret = SolvodexJNI.WifiOnOff ();
		Debug.Log ("wifionoff:" + ret);
	}

	//IEnhancedScrollerDelegate
	public int GetNumberOfCells (EnhancedScroller scroller)
	{
		return _wifinum;
	}

	public float GetCellViewSize (EnhancedScroller scroller, int dataIndex)
	{
		// Every row has a fixed height of 120.
		return 120;
	}

	public EnhancedScrollerCellView GetCellView (EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		WifiSettingItem cellView = scroller.GetCellView (cellviewPrefab) as WifiSettingItem;
		// Cells past _wifinum are returned without being filled.
		if (dataIndex < _wifinum)
		{
			WifiItemData data = new WifiItemData ();
			WIFI_ITEM wifi = _listItems[dataIndex];
			data.name = wifi.ssid;
			data.capabilities = wifi.capabilities;
			// States other than the three handled here leave data.state unset.
			if (wifi.state == (int)WifiState.CONNECTED)
				data.state = LocalStrings.Instance().Get(51107);				
			else if (wifi.state == (int)WifiState.DISCONNECTED)
				data.state = LocalStrings.Instance().Get(51409);
			else if (wifi.state == (int)WifiState.CONNECTING)
				data.state = LocalStrings.Instance().Get(51408);
			data.icon = "windows/wifi/" + GetWifiStateIcon (wifi.capabilities, wifi.RSSI);
			cellView.WifiItemData = data;
			cellView.OnClick = OnItemClick;
			cellView.Compose();
		}
		return cellView;
	}

	protected override void OnDisable()
	{
		// The message handler is removed before the list and the scroller are cleared.
		base.OnDisable ();
		ClearList ();
		_nodata.enabled = false;
	}
}
