/*
 * Shows a firmware upgrade prompt: release version, notes and a force flag are read from native
 * calls, and the notes are split into lines and paged across the ChangeListItem children. In
 * forced mode only UpgradeForce is enabled; otherwise Upgrade and Cancel are. When an upgrade is
 * clicked, a battery level below 30 calls lowBatteryCallback instead of RebootUpgrade. Either way,
 * the popup registered through setOpenedPopupWindow is then closed after popup closing is
 * unblocked on LauncherApp.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using solvodex;

public class FotaPopupWindow : PosterWindow
{
    /// <summary>
    /// One entry per line of the release notes.
    /// </summary>
    List<CHANGELIST_ITEM> _listItems;
    SolvodexUISimpleButton _upgradeButton;
    SolvodexUISimpleButton _cancelButton;
    SolvodexUISimpleButton _upgradeforceButton;
    Text _title;
    GameObject _popupWindow;

    /// <summary>
    /// Fixed display slots; their count is the page size.
    /// </summary>
    ChangeListItem[] _apps;

    PageTurn _pageturn;
    int _curpage;
    int _pagecount;
    int _appnum;
    /// <summary>
    /// Invoked directly when the upgrade is clicked at a battery level below 30, so it must be set
    /// by then.
    /// </summary>
    public LowBatteryPopWindow lowBatteryCallback;

    public delegate void LowBatteryPopWindow();

    protected override void Start()
    {
        base.Start();
        _listItems = new List<CHANGELIST_ITEM>();
        _apps = this.GetComponentsInChildren<ChangeListItem>();
        _pageturn = this.GetComponentInChildren<PageTurn>();
        _pageturn.OnPage = new PageTurn.OnPageDelegate(OnChangePage);
        _title = transform.Find("TextTitle").GetComponent<Text>();

        _upgradeButton = transform.Find("Upgrade").GetComponent<SolvodexUISimpleButton>();
        _upgradeButton.OnClick = new SolvodexUISimpleButton.OnClickDelegate(onUpgradeButtonClick);
        _cancelButton = transform.Find("Cancel").GetComponent<SolvodexUISimpleButton>();
        _cancelButton.OnClick = new SolvodexUISimpleButton.OnClickDelegate(onCancelButtonClick);
        _upgradeforceButton = transform.Find("UpgradeForce").GetComponent<SolvodexUISimpleButton>();
        _upgradeforceButton.OnClick = new SolvodexUISimpleButton.OnClickDelegate(onUpgradeButtonClick);

        _upgradeButton.LabelText = LocalStrings.Instance().Get(51111);
        _cancelButton.LabelText = LocalStrings.Instance().Get(51227);
        _upgradeforceButton.LabelText = LocalStrings.Instance().Get(51111);

        // Each native string is copied into a managed string before its memory is released.
        IntPtr pver = SolvodexJNI.GetReleaseVersion();
        string rv = Marshal.PtrToStringAnsi(pver);
        SolvodexJNI.ReleasePointerMemory(pver);

        IntPtr pnote = SolvodexJNI.GetReleaseNotes();
        string cs = Marshal.PtrToStringAnsi(pnote);
        SolvodexJNI.ReleasePointerMemory(pnote);

        bool force = (SolvodexJNI.GetIsForceUpgrade() == 0) ? false : true;

        Debug.Log("version: " + rv + "; changelist: " + cs + "; force: " + force);

        // A trailing newline in the notes yields an empty last entry.
        string[] notes = cs.Split('\n');

        _title.text = "新版本 " + rv;

        if (force)
        {
            _upgradeButton.enabled = false;
            _cancelButton.enabled = false;
            _upgradeforceButton.enabled = true;
        }
        else
        {
            _upgradeButton.enabled = true;
            _cancelButton.enabled = true;
            _upgradeforceButton.enabled = false;
        }
		
        _listItems.Clear();
        _curpage = 0;
        _appnum = notes.Length;
        // For example, 7 notes across 5 slots gives 2 pages.
        _pagecount = CalcPageCount(_appnum, _apps.Length);

        for (int i = 0; i < notes.Length; i++)
        {
            CHANGELIST_ITEM change;
            change = new CHANGELIST_ITEM();
            change.note = notes[i];

            _listItems.Add(change);
        }

        UpdateContet(0);
    }

    /// <summary>
    /// Ceiling division, the same as in the file list; zero slots would throw
    /// DivideByZeroException.
    /// </summary>
    int CalcPageCount(int itemCount, int pageSize)
    {
        int pageCount = itemCount / pageSize;
        return ((itemCount % pageSize == 0) ? pageCount : (pageCount + 1));
    }

    protected override void Update()
    {
    }

    void onUpgradeButtonClick()
    {
        int level = SolvodexJNI.GetBatteryLevel();
        // The threshold of 30 is compared in whatever units GetBatteryLevel reports.
        if (level < 30)
        {
            Debug.Log("low battery level " + level);
            lowBatteryCallback();
        }
        else
        {
            
            SolvodexJNI.RebootUpgrade();
        }
        if (_popupWindow != null)
        {
            // Popup closing is unblocked first, then the registered popup is closed and forgotten.
            this.transform.GetComponentInParent<LauncherApp>().SetBlockClosePop(false);
            this.transform.GetComponentInParent<LauncherApp>().ClosePopup(_popupWindow, null, false);
            _popupWindow = null;
        }
    }

    void onCancelButtonClick()
    {
        if (_popupWindow != null)
        {
            this.transform.GetComponentInParent<LauncherApp>().SetBlockClosePop(false);
            this.transform.GetComponentInParent<LauncherApp>().ClosePopup(_popupWindow, null, false);
            _popupWindow = null;
        }
    }

    public override void Close(Window.OnClosedDelegate onClosed)
    {
        base.Close(onClosed);
    }

    public void setOpenedPopupWindow(GameObject go)
    {
        _popupWindow = go;
    }

    public void setLowBatteryCallback(LowBatteryPopWindow callback)
    {
        lowBatteryCallback = callback;
    }

    void OnChangePage(int index)
    {
        // Keeps _curpage within 0 to _pagecount - 1.
        if (index == 1 && _curpage < _pagecount - 1)
        {
            _curpage++;
        }
        else if (index == -1 && _curpage > 0)
        {
            _curpage--;
        }

        // Stops when there are no pages, where _pagecount is 0.
        if (_curpage >= _pagecount || _curpage < 0) return;
        UpdateContet(_curpage);
    }

    void UpdateContet(int page)
    {
        // Nothing is drawn when there are no items or the page is out of range.
        if (0 <= page && page < _pagecount && _listItems.Count > 0)
        {
            for (int i = 0; i < _apps.Length; i++)
            {
                // Page 1 with 5 slots shows items 5–9; slots past _appnum are drawn with
                // ComposeDefault.
                int index = i + _apps.Length * page;
                if (index < _appnum)
                {
                    ChangeListItemData data;
                    data = new ChangeListItemData();
                    data.name = _listItems[index].note;
                    _apps[i].ChangeListItemData = data;
                    _apps[i].Compose();
                }
                else
                {
                    _apps[i].ComposeDefault();
                }
            }
        }
    }
}
