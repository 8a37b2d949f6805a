/*
 * Lists the Bluetooth devices reported by the native layer in a paged scroller and lets the user
 * turn Bluetooth on or off and connect to a device. Start sets up paging, the title and the on/off
 * buttons to match the adapter state. OnEnable restarts discovery and subscribes to status
 * messages: device and bond changes refresh the list, and a finished discovery is restarted.
 * RefreshList copies native Bluetooth_Item records from an unmanaged buffer into _listItems and
 * reloads the scroller. A static flag makes the first Update in the process run an initial
 * refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using EnhancedUI.EnhancedScroller;
using solvodex;
using System.Collections.Generic;
using System.Runtime.InteropServices;


public class BTScrollControl : PosterWindow, IEnhancedScrollerDelegate
{
    /// <summary>
    /// Static, so only the first Update of the first instance in the process does the initial
    /// refresh.
    /// </summary>
    private static bool m_bFirstRun = true;
    public EnhancedScroller myScroller;
    public BTSettingItem cellviewPrefab;
    /// <summary>
    /// The count returned by the native call. It can exceed _listItems.Count because entries with
    /// an empty address are skipped, so GetCellView checks both.
    /// </summary>
    int _btnum;
    List<Bluetooth_Item> _listItems;
	SolvodexUISimpleButton _offButton;
	SolvodexUISimpleButton _onButton;
	PageTurn _pageturn;
	SolvodexUIRawImage _nodata;
	
    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        _listItems = new List<Bluetooth_Item>();

        _pageturn = GetComponentInChildren<PageTurn>();
        _pageturn.OnPage = OnChangePage;
        _pageturn.OnVisible(false);
        
		_nodata = transform.Find("nodata").GetComponent<SolvodexUIRawImage>();
        transform.Find("TextTitle").GetComponent<Text>().text = LocalStrings.Instance().Get(51102);

        _offButton = transform.Find("SwitchOffButton").GetComponent<SolvodexUISimpleButton>();
        _offButton.OnClick = OnClickSwitch;
        _onButton = transform.Find("SwitchOnButton").GetComponent<SolvodexUISimpleButton>();
        _onButton.OnClick = OnClickSwitch;

        myScroller.Delegate = this;
        myScroller.ClearAll();
        // When Bluetooth is on, the On button shows and the no-data image stays visible until
        // RefreshList finds devices. When it is off, the Off button shows and the image is hidden.
        if (SolvodexJNI.IsBluetoothEnable())
        {
            _offButton.gameObject.SetActive(false);
            _onButton.gameObject.SetActive(true);
			_nodata.enabled = true;
        }
        else
        {
            _offButton.gameObject.SetActive(true);
            _onButton.gameObject.SetActive(false);
			_nodata.enabled = false;
        }
    }
    
    /// <summary>
    /// Sets the buttons from the state before toggling. Turning off clears the list at once, while
    /// turning on waits for ACTION_DEVICE_ON to refresh.
    /// </summary>
    private void OnClickSwitch()
    {
        if (SolvodexJNI.IsBluetoothEnable())
        {
            _offButton.gameObject.SetActive(true);
            _onButton.gameObject.SetActive(false);
            ClearList();
            _pageturn.OnVisible(false);
			_nodata.enabled = true;
        }
        else
        {
            _offButton.gameObject.SetActive(false);
            _onButton.gameObject.SetActive(true);
        }
        SolvodexJNI.BluetoothOnOff();

    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return _btnum;
    }
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 120;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        BTSettingItem cellView = scroller.GetCellView(cellviewPrefab) as BTSettingItem;

        if (dataIndex < _btnum && dataIndex < _listItems.Count )
        {
            BTItemData data;
            data = new BTItemData();

            Bluetooth_Item tmp = _listItems[dataIndex];

            data.name = tmp.name;
            data.addr = tmp.addr;
            // Only states 10, 6, 7 and 9 map to localized text. Any other value leaves data.state
            // unassigned.
            if (tmp.state == 10)
            {
                data.state = LocalStrings.Instance().Get(51107);
            }
            if (tmp.state == 6)
            {
                data.state = LocalStrings.Instance().Get(51104);
            }
            if (tmp.state == 7)
            {
                data.state = LocalStrings.Instance().Get(51105);
            }
            if (tmp.state == 9)
            {
                data.state = LocalStrings.Instance().Get(51106);
            }
            data.icon = "windows/wifi/icon_bluetooth";

            cellView.BTItemData = data;
            cellView.OnClick = OnItemClick;

            cellView.Compose();
        }
        return cellView;
    }


    private void OnChangePage(int index)
    {
        if (index == 1)
        {
            myScroller.snapWatchOffset = 1f;
            myScroller.snapCellCenterOffset = 0f;
        }
        else if (index == -1)
        {
            myScroller.snapWatchOffset = -1f;
            myScroller.snapCellCenterOffset = -1f;
        }

        myScroller.snapUseCellSpacing = true;
        myScroller.Snap();
        myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.ENABLE);
    }
    private void OnBTStatus(MessageBase message)
    {
        MessageBTStatus msg = (MessageBTStatus)message;
        Debug.Log("get BT status: " + msg.state);

        switch (msg.state)
        {
            case (int)BluetoothActions.ACTION_DISCOVERY_FINISHED:
                // A finished discovery is restarted, so scanning continues while the window is
                // enabled.
                SolvodexJNI.RestartBluetoothDiscovery();
                break;
            case (int)BluetoothActions.ACTION_FOUND:
            case (int)BluetoothActions.STATE_DISCONNECTED:
            case (int)BluetoothActions.STATE_CONNECTING:
            case (int)BluetoothActions.STATE_CONNECTED:
            case (int)BluetoothActions.STATE_BOND_BONDED:
            case (int)BluetoothActions.STATE_BOND_NONE:
            case (int)BluetoothActions.STATE_BOND_BONDING:
                RefreshList();
                break;
            case (int)BluetoothActions.ACTION_DEVICE_OFF:
                _offButton.gameObject.SetActive(true);
                _onButton.gameObject.SetActive(false);
                ClearList();
                break;
            case (int)BluetoothActions.ACTION_DEVICE_ON:
                _offButton.gameObject.SetActive(false);
                _onButton.gameObject.SetActive(true);
                RefreshList();
                break;
        }
    }
    void RefreshList()
    {
        // If the adapter is off, the list and the scroller are left unchanged.
        if (!SolvodexJNI.IsBluetoothEnable())
        {
            return;
        }
        _listItems.Clear();
        // The buffer is sized for 50 records. The native call then overwrites _btnum with the
        // number it actually wrote.
        _btnum = 50;
        int len = Marshal.SizeOf(typeof(Bluetooth_Item)) * _btnum;
        IntPtr buf = Marshal.AllocHGlobal(len);
        _btnum = SolvodexJNI.GetBluetoothScannedDev(buf);

        for (int i = 0; i < _btnum; i++)
        {
            // Record i starts i record-sizes after buf. For example, with size S, record 2 is at
            // buf + 2S.
            IntPtr pbuf = new IntPtr(buf.ToInt64() + Marshal.SizeOf(typeof(Bluetooth_Item)) * i);

            Bluetooth_Item item;
            item = new Bluetooth_Item();

            item = (Bluetooth_Item)Marshal.PtrToStructure(pbuf, typeof(Bluetooth_Item));

            // Entries with no address are dropped, but _btnum still counts them.
            if (!String.IsNullOrEmpty(item.addr))
            {
                _listItems.Add(item);
            }

        }
        // Freed once every record has been read into managed Bluetooth_Item values.
        Marshal.FreeHGlobal(buf);

        myScroller.ReloadData();
        if (myScroller.IsSingelPage())
        {
            _pageturn.OnVisible(false);
        }
        else
        {
            _pageturn.OnVisible(true);
        }
		
		// Uses the raw native count, so entries dropped for an empty address still hide the
		// no-data image.
		if (_btnum == 0)
		{
			_nodata.enabled = true;
		}
		else
		{
			_nodata.enabled = false;
		}
    }
    protected virtual void OnEnable()
    {
        SolvodexJNI.RestartBluetoothDiscovery();
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.BT_STATUS_CALLBACK, OnBTStatus);
    }
    protected virtual void OnDisable()
    {
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.BT_STATUS_CALLBACK, OnBTStatus);
        // Disabling clears the cells and the list and hides the no-data image. OnEnable then
        // restarts discovery.
        ClearList();
		_nodata.enabled = false;
    }
    void ClearList()
    {
        myScroller.ClearAll();
        _listItems.Clear();
    }

    protected void OnItemClick(BTItemData data)
    {
        SolvodexJNI.BluetoothConnect(data.addr);
    }

		
    protected override void Update()
    {
        base.Update();
        if (m_bFirstRun)
        {
            RefreshList();
            m_bFirstRun = false;
            if (SolvodexJNI.IsBluetoothEnable())
            {
                Debug.Log("BluetoothEnable true" );
                _offButton.gameObject.SetActive(false);
                _onButton.gameObject.SetActive(true);
            }
            else
            {
                Debug.Log("BluetoothEnable false");
                _offButton.gameObject.SetActive(true);
                _onButton.gameObject.SetActive(false);
            }
        }
    }
	
	/// <summary>
	/// Only passes through to the PosterWindow implementation.
	/// </summary>
	public override void Close(OnClosedDelegate onClosed)
	{
        base.Close(onClosed);
	}
}
