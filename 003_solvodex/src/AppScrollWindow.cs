/*
 * Shows the installed apps in a paged scroller, three per cell, and lets the user launch or
 * uninstall them. Start wires the page-turn control and the Delete, Cloud and Finish buttons.
 * OnEnable sets a flag so the next Update reloads the app list from ApplicationManager, rebuilds
 * the scroller and may jump to the last cell. Install and uninstall results arrive as GUI
 * messages: the handlers are registered in OnEnable and removed in OnDisable, and each reloads the
 * data and refreshes the visible cells. In delete mode an icon click opens a yes/no popup, then a
 * waiting popup while the uninstall runs, and _popWindow holds the latest one so later steps can
 * close it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using EnhancedUI.EnhancedScroller;
using solvodex;

class AppScrollWindow : MonoBehaviour, IEnhancedScrollerDelegate
{

    /// <summary>
    /// Static and assigned in Start, so it refers to whichever instance started last.
    /// </summary>
    public static AppScrollWindow instance = null;
	PageTurn _pageturn;
    solvodex.SolvodexUISimpleButton[] _button;
	int _pagecount;
	int _appnum;
	/// <summary>
	/// Delete mode. GetCellView passes it to every cell it builds, and OnAppClick uses it to choose
	/// between the uninstall prompt and a launch.
	/// </summary>
	bool _delete;
	/// <summary>
	/// Set in OnEnable and consumed once by Update, so the full reload happens at most once per
	/// enable.
	/// </summary>
	bool _update;
    bool _jumpToEnd;

	/// <summary>
	/// Each scroller cell shows this many apps, so _pagecount counts cells, not apps.
	/// </summary>
	const int ITEMS_PER_ROW = 3;

    public EnhancedScroller myScroller;
    public AppIconsX3 cellviewPrefab;
	/// <summary>
	/// The package picked in delete mode, read by OnYesNoClick after the user confirms.
	/// </summary>
	string _curpackage;
	
	public GameObject _yesnoPopup;
    public GameObject _waitingPopup;
	public GameObject _tipsPopup;
    /// <summary>
    /// The popup that is currently open. Tips, OnPopupCallback and the uninstall handler close it
    /// and set it back to null.
    /// </summary>
    GameObject _popWindow;

    // Use this for initialization
	protected virtual void Start()
	{	
		// Indexes are fixed: 0 is Delete, 1 is Cloud and 2 is Finish, and ShowDeleteIcon relies on
		// this order.
		_button = new solvodex.SolvodexUISimpleButton[3];
		
		_pageturn = GetComponentInChildren<PageTurn>();
        _pageturn.OnPage = OnChangePage;
		
		_button[0] = transform.Find("Delete").GetComponent<solvodex.SolvodexUISimpleButton>();
        _button[0].OnClick = OnDeleteClick;
		
		_button[1] = transform.Find("Cloud").GetComponent<solvodex.SolvodexUISimpleButton>();
		_button[1].OnClick = OnCloudAppClick;
		
		_button[2] = transform.Find("Finish").GetComponent<solvodex.SolvodexUISimpleButton>();
        _button[2].OnClick = OnFinishClick;
		// Finish starts disabled, which matches normal (non-delete) mode.
		_button[2].enabled = false;

        myScroller.Delegate = this;
        myScroller.gameObject.SetActive(true);

        instance = this;
    }

    protected virtual void OnEnable()
    {	
		_delete = false;
		_update = true;
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.PACKAGE_UNINSTALL_ACT, OnAndroidActionUnInstall);
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.PACKAGE_INSTALL_ACT, OnAndroidActionInstall);
		
		if (myScroller != null)
		{
			myScroller.gameObject.SetActive(true);
		}
    }

    protected virtual void Update()
    {
		if (_update)
		{
			// Must run before ReloadData, because the scroller asks GetNumberOfCells and that
			// returns _pagecount.
			ReloadAppData();
            myScroller.ReloadData();
			if (myScroller.IsSingelPage())
			{
				_pageturn.OnVisible(false);
			}
			else
			{
				_pageturn.OnVisible(true);
			}
            // The jump needs more than three cells. With fewer, _jumpToEnd stays set until a later
            // reload has enough cells.
            if (_jumpToEnd && _pagecount > ITEMS_PER_ROW)
            {
                myScroller.JumpToDataIndex(_pagecount - 1, 1, 1, true, EnhancedScroller.TweenType.immediate, 0f);
                _jumpToEnd = false;
            }
			_update = false;
		}
    }

    protected virtual void OnDisable()
    {
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.PACKAGE_UNINSTALL_ACT, OnAndroidActionUnInstall);
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.PACKAGE_INSTALL_ACT, OnAndroidActionInstall);
		
		// Hiding the scroller and clearing its cells, then leaving delete mode, means the next
		// enable starts in normal mode with fresh cells.
		myScroller.gameObject.SetActive(false);
        myScroller.ClearAll();
		_delete = false;
		ShowDeleteIcon(true);
    }

    /// <summary>
    /// Only sets the flag. The jump happens on an Update where _update is set, for example after
    /// the next OnEnable.
    /// </summary>
    public void GenetateLastPage() {
        _jumpToEnd = true;
    }

    void OnAndroidActionInstall(MessageBase message)
    {
		MessageHandlePackage msg = (MessageHandlePackage)message;

		// Only return code 1 counts as success. Install results with any other code are ignored.
		if (msg.returnCode == 1)
		{
			ReloadAppData();
            myScroller.RefreshActiveCellViews();
		}
    }
	
	void OnAndroidActionUnInstall(MessageBase message)
    {
		MessageHandlePackage msg = (MessageHandlePackage)message;
		
		// The waiting popup is closed whatever the uninstall result is.
		if (_popWindow != null)
		{
			transform.GetComponentInParent<LauncherApp>().ClosePopup(_popWindow, null, false);
			_popWindow = null;
		}
		
		if (msg.returnCode == 1)
		{
			ReloadAppData();
            myScroller.RefreshActiveCellViews();
			
			if (myScroller.IsSingelPage())
			{
				_pageturn.OnVisible(false);
			}
			else
			{
				_pageturn.OnVisible(true);
			}
		}
		else
		{
			// On failure, two localized strings are joined with the native return code and shown
			// through Tips.
			string tips = LocalStrings.Instance().Get(37041) + 
				LocalStrings.Instance().Get(37042) + ": " + msg.returnCode.ToString();
			Tips(tips);
		}
    }


    /// <summary>
    /// The page-turn control sends 1 or -1. Any other value keeps the previous snap offsets but
    /// still snaps and refreshes.
    /// </summary>
    protected void OnChangePage(int index)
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
	
	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return _pagecount;
	}

	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		return 200f - 1f;
	}

	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		SmallList<AppIconData> datalist = GetAppsData(dataIndex);

		AppIconsX3 cellView = scroller.GetCellView(cellviewPrefab) as AppIconsX3;

        if (cellView != null)
        {
            // The cell is filled by a coroutine running on this component, so its content can
            // appear after this method returns.
            StartCoroutine(cellView.SetAppsData(datalist, dataIndex, _delete));
        }

		return cellView;
	}

    /// <summary>
    /// Builds the apps for one cell. For example, with 7 apps, dataIndex 2 covers indexes 6 to 8,
    /// but only index 6 exists, so a list of one is returned. The loop stops at the first index at
    /// or beyond _appnum.
    /// </summary>
    public SmallList<AppIconData> GetAppsData(int dataIndex)
    {            
        SmallList<AppIconData> dataList = new SmallList<AppIconData>();
        for (int i = 0; i < ITEMS_PER_ROW; ++i) 
        {
			int index = i + dataIndex * ITEMS_PER_ROW;

            if (index < _appnum)
            {
                AppIconData data = new AppIconData();

                AndroidPackage info;
                info = new AndroidPackage ();
                string package = ApplicationManager.GetPackageName(index);
				info.packageName = package;
                info.appName = ApplicationManager.GetAppName(index);
                data.appdata = info;
                data.onclick = OnAppClick;
                dataList.Add(data);
			}
            else
            {
                break;
            }
		}
        return dataList;
    }
	
	void ReloadAppData()
	{
		ApplicationManager.InitAppList();
		_appnum = ApplicationManager.GetAppNum();
		_pagecount = CalcPageCount(_appnum, ITEMS_PER_ROW);		
	}

	void OnDeleteClick()
	{
        // Cells already on screen are switched with the DELETE tag. Cells built later get delete
        // mode through _delete in GetCellView.
        myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.DELETE);
		_delete = true;
		ShowDeleteIcon(false);
	}
	
	void OnFinishClick()
	{
		myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.FINISH);
		_delete = false;
		ShowDeleteIcon(true);
	}
	
	// True = delete icon, false = finish icon
	void ShowDeleteIcon(bool show)
	{
        if (show)
        {
            _button[0].enabled = true;
            _button[2].enabled = false;
        }
        else
        {
            _button[0].enabled = false;
            _button[2].enabled = true;
        }
	}
	
	void OnCloudAppClick()
    {
        LocalWindowManager.ActiveWindow(ManagerType.WINDOW_CLOUDAPP);
	}
	
    /// <summary>
    /// Ceiling division: 7 items with size 3 gives 2 + 1 = 3 cells, 6 items gives 2, and 0 items
    /// gives 0.
    /// </summary>
    int CalcPageCount(int itemCount, int pageSize)
    {
        int count = (int)(itemCount / pageSize);
        return (itemCount % pageSize) == 0 ? count : count + 1;
    }
	
	protected void OnAppClick(AppIconData data, Texture icon)
	{ 
		if (_delete)
		{
			_curpackage = data.appdata.packageName;
			YesOrNo(icon);
		}
		else
		{
			SolvodexJNI.LaunchApp(data.appdata.packageName, data.appdata.appName);
		}
	}
	
	protected void OnYesNoClick(bool yesno)
	{
		if (yesno)
		{
			// System apps are not uninstalled. The user only sees a tip.
			if (SolvodexJNI.IsSystemApp(_curpackage))
			{
                string tips = LocalStrings.Instance().Get(51374);
                Tips(tips);
			}
			else
			{
				// The waiting popup opens before the uninstall starts. It closes either on timeout
				// through OnPopupCallback or when the uninstall message arrives.
				Waiting();			
				SolvodexJNI.DeleteAndroidApp(_curpackage);
				// Also drops this package's entry from the "packageusage" preferences.
				SolvodexJNI.SharedPreferencesRemove("packageusage", _curpackage);
			}
		}
	}
	
	protected void OnPopupCallback()
	{
		if (_popWindow != null)
		{	
			transform.GetComponentInParent<LauncherApp>().ClosePopup(_popWindow, null, false);
			_popWindow = null;
		}
	}
	
	void YesOrNo(Texture icon)
	{
        YesNoData ydata = new YesNoData();
		ydata.yes = LocalStrings.Instance().Get(24037);
		ydata.no = LocalStrings.Instance().Get(42001);	
		ydata.title = LocalStrings.Instance().Get(51410);
		ydata.icon = icon;
		// The yes/no popup gets a shorter showtime (30 * 1000) than the waiting popup (60 * 1000).
		ydata.showtime = 30 * 1000;
		ydata.icontype = Icon_Type.Texture_Icon;
		ydata.onclick = OnYesNoClick;

		// Same position and rotation as the waiting popup, so both appear in the same place.
		Vector3 position = new Vector3(1760, 30, 0);
		Quaternion rotation;
		rotation = new Quaternion();
		rotation = Quaternion.Euler(0, 45, 0);
		_popWindow = transform.GetComponentInParent<LauncherApp>().OpenPopupYesNo(
			_yesnoPopup, position, rotation, ydata, false);
	}
	
	void Waiting()
	{
        WaitingData ydata = new WaitingData();
		ydata.title = LocalStrings.Instance().Get(51411);
		ydata.showtime = 60 * 1000;
		ydata.timeoutCallback = OnPopupCallback;

		Vector3 position = new Vector3(1760, 30, 0);
		Quaternion rotation;
		rotation = new Quaternion();
		rotation = Quaternion.Euler(0, 45, 0);
		_popWindow = transform.GetComponentInParent<LauncherApp>().OpenPopupWaiting(
			_waitingPopup, position, rotation, ydata);
	}
	
	/// <summary>
	/// Closes any tracked popup first, then posts a notification with a 2f duration.
	/// </summary>
	void Tips(string tips)
	{
		if (_popWindow != null)
		{
			transform.GetComponentInParent<LauncherApp>().ClosePopup(_popWindow, null, false);
			_popWindow = null;
		}
		
		GUIMessageCenter.GetInstance().PostGUIMessage(new MessagePopNotification(MessageType.POP_NOTIFICATION_TIPS, tips, 2f));
	}
}
