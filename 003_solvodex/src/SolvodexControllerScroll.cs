/*
 * Lists Bluetooth controllers in an EnhancedScroller. When the DayDream adaptor is connected or
 * connecting, its controller takes cell 0 and _offset shifts the scanned devices down by one.
 * Handlers for Bluetooth-status and controller-state messages are registered in OnEnable, and
 * discovery is restarted there. The first Update after enabling runs RefreshList. RefreshList
 * reads the scanned devices out of an unmanaged buffer, filters them, and reloads the scroller
 * when the list's size or the connection changes. Clicking a device that is not connected hands
 * its name and address to the adaptor for index 0.
 */
using solvodex;
using EnhancedUI.EnhancedScroller;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using UnityEngine;

public class SolvodexControllerScroll : PosterWindow, IEnhancedScrollerDelegate
{
    //for EnhancedScroll
    public EnhancedScroller myScroller;
    public SolvodexControllerItem cellviewPrefab;
    /// <summary>
    /// Used first as the buffer capacity (50 structs) and then as the number of devices the scan
    /// call reports.
    /// </summary>
    private int _appnum;
    private int _controllerNum;
    /// <summary>
    /// Either 1, when cell 0 is reserved for the adaptor's own controller, or 0.
    /// </summary>
    private int _offset;

    private List<Bluetooth_Item> _listItems;
    /// <summary>
    /// List size at the last reload, compared with the new size so that a scan with an unchanged
    /// count skips the reload.
    /// </summary>
    private int _listItemsCountPre;

    private GameObject _noticeBTOff;
    private GameObject _loadingPic;
    private PageTurn _pageturn;
    protected override void Start()
    {
        base.Start();

        _listItems = new List<Bluetooth_Item>();
        _noticeBTOff = this.transform.Find("NoticeBTOff").gameObject;
        _loadingPic = this.transform.Find("LoadingPic").gameObject;
        _pageturn = GetComponentInChildren<PageTurn>();
        _pageturn.OnPage = OnChangePage;
        _pageturn.OnVisible(false);

        myScroller.Delegate = this;
        myScroller.ClearAll();

        // With Bluetooth off, only the notice is shown. With the adaptor connected or connecting,
        // a single cell for it is shown at once. Otherwise the loading picture waits for scan
        // results.
        if (!SolvodexJNI.IsBluetoothEnable())
        {
            _noticeBTOff.SetActive(true);
            _loadingPic.SetActive(false);
        }
        else if (DayDreamControllerAdaptor.dayDreamState == DayDreamConnectionState.Connected || DayDreamControllerAdaptor.dayDreamState == DayDreamConnectionState.Connecting)
        {
            _offset = 1;
            _controllerNum = 1;
            myScroller.ReloadData();
            _noticeBTOff.SetActive(false);
            _loadingPic.SetActive(false);
        }
        else
        {
            _noticeBTOff.SetActive(false);
            _loadingPic.SetActive(true);
        }
    }

    #region IEnhancedScrollerDelegate
    // 1
    // This function just needs to return the number of cell views that are in the scroll rect.
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return _controllerNum;
    }

    // 2
    // This function should return the size of the cell view for the data at the indicated index.
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 136f;
    }

    // 3
    // This function retrieves the cell for the iecell index in the scroller.  Each
    // cell needs to be unique.  The dataIndex is passed to easily identify the
    // data that is necessary for the cell.
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        SolvodexControllerItem cellView = scroller.GetCellView(cellviewPrefab) as SolvodexControllerItem;

        if (dataIndex < _controllerNum)
        {
            SolvodexControllerItemData dataTmp = new SolvodexControllerItemData();
            // Cell 0 shows the adaptor's current MAC address and state. Every other cell maps to
            // _listItems[dataIndex - _offset]; for example, with offset 1, cell 2 shows
            // _listItems[1].
            if (_offset == 1 && dataIndex == 0)
            {
                dataTmp.addr = DayDreamControllerAdaptor.GetMacAddress(0);
                dataTmp.state = DayDreamControllerAdaptor.dayDreamState;
            }
            else
            {
                int personIndex = dataIndex - _offset;
                if (personIndex < 0 || personIndex > _listItems.Count - 1)
                {
                    // An index outside the scanned list returns the pooled cell without composing
                    // new data into it.
                    return cellView;
                }
                dataTmp.addr = _listItems[personIndex].addr;
                // Scanned devices are always given the Error state, which marks them as not
                // connected.
                dataTmp.state = DayDreamConnectionState.Error;
            }

            dataTmp.name = "SolvodexController";
            dataTmp.icon = "windows/dpncontroller/icon_handle";
            cellView.SolvodexControllerItemData = dataTmp;
            cellView.OnClick = OnItemClick;
            cellView.Compose();
        }
        return cellView;
    }
    #endregion

    private void OnChangePage(int index)
    {
        if (index == 1)
        {
            myScroller.snapWatchOffset = 1;
            myScroller.snapCellCenterOffset = 0;
        }
        else if (index == -1)
        {
            myScroller.snapWatchOffset = -1;
            myScroller.snapCellCenterOffset = -1;
        }
        myScroller.snapUseCellSpacing = true;
        myScroller.Snap();
        myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.ENABLE);
    }

    private void OnBTStatus(MessageBase message)
    {
        MessageBTStatus btstatus = (MessageBTStatus)message;
        Debug.Log("get BT status: " + btstatus.state);
        // A found device triggers a refresh that only reloads when the count changed, and a
        // finished discovery is restarted so scanning continues while the window is open.
        switch ((BluetoothActions)btstatus.state)
        {
            case BluetoothActions.ACTION_FOUND:
                RefreshList();
                break;
            case BluetoothActions.ACTION_DISCOVERY_FINISHED:
                // continue start
                SolvodexJNI.RestartBluetoothDiscovery();
                break;
        }
    }

    private void OnSolvodexControllerState(MessageBase message)
    {
        MessageSolvodexControllerStateChange MDC = (MessageSolvodexControllerStateChange)message;
        // Every state change, connected or not, forces a refresh with isConnectChange set, so the
        // scroller always reloads.
        switch (MDC.type)
        {
            case DayDreamConnectionState.Connected:
            case DayDreamConnectionState.Connecting:
                RefreshList(true);
                break;
            default:
                RefreshList(true);
                break;
        }
    }

    /// <summary>
    /// Static, so the flag is shared by every instance; OnEnable sets it to restart the first-frame
    /// refresh.
    /// </summary>
    private static bool m_bFirstRun = true;
    private void RefreshList(bool isConnectChange = false)
    {
        if (!SolvodexJNI.IsBluetoothEnable())
        {
            return;
        }
        // While connecting, no rescan is done: slot 0 is reserved, and any scanned entry with the
        // adaptor's MAC is removed so the same device is not shown twice.
        if (DayDreamControllerAdaptor.dayDreamState == DayDreamConnectionState.Connecting && isConnectChange)
        {
            // 如果已经添加到列表里了，则去掉，因为在第一个位置处已经有了
            _offset = 1;
            for (int i = 0; i < _listItems.Count; i++)
            {
                if (_listItems[i].addr == DayDreamControllerAdaptor.GetMacAddress(0))
                {
                    _listItems.Remove(_listItems[i]);
                }
            }
            _controllerNum = _listItems.Count + _offset;
        }
        else
        {
            _offset = DayDreamControllerAdaptor.dayDreamState == DayDreamConnectionState.Connected || DayDreamControllerAdaptor.dayDreamState == DayDreamConnectionState.Connecting ? 1 : 0;

            _appnum = 50;
            _listItems.Clear();

            // The unmanaged buffer has room for 50 Bluetooth_Item structs, and each struct is read
            // at base + i * struct size.
            int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(Bluetooth_Item)) * _appnum;
            IntPtr pIntArray = Marshal.AllocHGlobal(size);
            _appnum = SolvodexJNI.GetBluetoothScannedDev(pIntArray);
            for (int i = 0; i < _appnum; i++)
            {
                IntPtr dlgItem = new IntPtr(pIntArray.ToInt64() + System.Runtime.InteropServices.Marshal.SizeOf(typeof(Bluetooth_Item)) * i);
                //从指针到结构体
                Bluetooth_Item item = new Bluetooth_Item();
                item = (Bluetooth_Item)System.Runtime.InteropServices.Marshal.PtrToStructure(dlgItem, typeof(Bluetooth_Item));
                // The adaptor's own device is skipped, and only devices whose name equals the
                // literal "garvovel" are kept.
                if (DayDreamControllerAdaptor.GetMacAddress(0) == item.addr)
                {
                    continue;
                }
                if ("garvovel" == item.name)
                {
                    _listItems.Add(item);
                }
            }

            Marshal.FreeHGlobal(pIntArray);

            // When neither the count nor the connection changed, the method returns before the
            // scroller reload and the loading and page-turn updates.
            if (_listItemsCountPre != _listItems.Count || isConnectChange)
            {
                _listItemsCountPre = _listItems.Count;
                _controllerNum = _listItems.Count + _offset;
            }
            else
            {
                return;
            }

        }
        myScroller.ReloadData();

        if (_controllerNum == 0)
        {
            // The loading picture stays up while there are no cells at all.
            _loadingPic.SetActive(true);
        }
        else
        {
            _loadingPic.SetActive(false);
        }

        if (myScroller.IsSingelPage())
        {
            _pageturn.OnVisible(false);
        }
        else
        {
            _pageturn.OnVisible(true);
        }
    }

    protected virtual void OnEnable()
    {
        m_bFirstRun = true;
        SolvodexJNI.RestartBluetoothDiscovery();
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.BT_STATUS_CALLBACK, OnBTStatus);
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.DPNCONTROLLER_STATE_CALLBACK, OnSolvodexControllerState);
    }

    protected virtual void OnDisable()
    {
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.BT_STATUS_CALLBACK, OnBTStatus);
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.DPNCONTROLLER_STATE_CALLBACK, OnSolvodexControllerState);
        ClearList();
    }

    private void ClearList()
    {
        myScroller.ClearAll();
        _listItems.Clear();
    }

    protected void OnItemClick(SolvodexControllerItemData data)
    {
        // Clicking the already connected controller does nothing.
        if (data.state == DayDreamConnectionState.Connected)
        {
            return;
        }
        DayDreamControllerAdaptor.ResetMacAddress(0, data.name, data.addr);
    }

    protected override void Update()
    {
        base.Update();
        if (m_bFirstRun)
        {
            RefreshList();
            m_bFirstRun = false;
        }
    }

    public override void Close(OnClosedDelegate onClosed)
    {
        base.Close(onClosed);
    }
}
