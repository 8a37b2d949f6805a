/*
 * Lists the files in a local user folder in a paged scroller, filtered by class (all, video, apk,
 * picture), and lets the user open, install or delete them. Queries go out through
 * SolvodexJNI.QueryLocalFiles, and the reply arrives as a FILE_OPERATE_CALLBACK message. Its
 * COUNT_IAMGE branch rebuilds _list from indexed native getters and reloads the scroller, which
 * then pulls cells through the IEnhancedScrollerDelegate methods. The native delete callback
 * reposts its result as the same message type, so every list change happens in the message
 * handler. APK installs go through a yes/no popup and a waiting popup, and finish with a
 * PACKAGE_INSTALL_ACT message that is matched against _pkglist.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using solvodex;
using EnhancedUI.EnhancedScroller;

// filemanager

class FileScrollManager : MonoBehaviour, IEnhancedScrollerDelegate
{
    /// <summary>
    /// The scroller's Delegate is set to this component in Start, so every row it shows comes from
    /// GetCellView.
    /// </summary>
    public EnhancedScroller myScroller;
    /// <summary>
    /// Prefab passed to scroller.GetCellView, which hands back a recycled or new view of it.
    /// </summary>
    public LocalFileItem _cellPrefab;

    /// <summary>
    /// Kept in a field so the delegate object handed to native DeleteLocalFile stays reachable by
    /// the garbage collector between calls.
    /// </summary>
    SolvodexJNI.CFileDeleteCallback _fileDelCallback;
    /// <summary>
    /// Folder passed to every QueryLocalFiles call; it is read from ResourceManager in Start.
    /// </summary>
    string searchLocalFilePath = string.Empty;
    /// <summary>
    /// Picks which labels YesOrNo shows and which branch OnPopupClick runs when the answer is yes.
    /// </summary>
    enum FileAccessType
    {
        Delete=0,
        Install=1,
        ChangeWindow = 2
    }

    /// <summary>
    /// Last type passed to YesOrNo, read back by OnPopupClick when the user answers.
    /// </summary>
    FileAccessType _curacstype;
    public static FileScrollManager _instance;
    /// <summary>
    /// Static, so it is shared by all instances. Update sends the initial all-class query while it
    /// is true, and OnDisable sets it again so the next enabled frame re-queries.
    /// </summary>
    static bool _bFirstRun = true;
    PageTurn _pageturn;
    /// <summary>
    /// Current items in the order the native side reports them; rebuilt on every COUNT_IAMGE reply.
    /// </summary>
    List<LocalFileItemData> _list;
    /// <summary>
    /// An install result for any package name not in this list is ignored.
    /// </summary>
    List<string> _pkglist; // packages to be checked
    /// <summary>
    /// Position of the last opened picture within GetImageList's order, reported through
    /// GetCurImgIndex.
    /// </summary>
    int _curImgIndex = 0;
    /// <summary>
    /// Indices 0–3 are the class tabs, 4 is Delete and 5 is Finish; filled by InitButton.
    /// </summary>
    SolvodexUISimpleButton[] _button;
    SolvodexUIRawImage _nodata;
    /// <summary>
    /// Count reported by the native side for the last query; decremented on each successful delete.
    /// </summary>
    int _filenum = 0;
    int _class = 0;      //0 = all, 1 = video , 2 = apk, 3 = picture
    /// <summary>
    /// Item last clicked; it is the target of both delete and install.
    /// </summary>
    LocalFileItemData _curfile;
    /// <summary>
    /// Static delete-mode flag, copied into each item's del field whenever a cell binds its data.
    /// </summary>
    static bool _delete = false;
    /// <summary>
    /// Set by DontClearCache before a viewer opens; the next OnDisable consumes it and skips the
    /// reset once.
    /// </summary>
    bool _dontClearCache = false;
    public GameObject _yesnoPopup;
    public GameObject _waitingPopup;
    public GameObject _tipsPopup;
    /// <summary>
    /// The single tracked popup (yes/no or waiting), kept so it can be closed later.
    /// </summary>
    GameObject _popWindow;
    /// <summary>
    /// Tab textures indexed like _class: the Fo set marks the selected tab and the No set the rest.
    /// </summary>
    Texture2D[] _iconFo = new Texture2D[4];
    Texture2D[] _iconNo = new Texture2D[4];
    // Use this for initialization
    protected virtual void Start()
    {
        searchLocalFilePath = ResourceManager.Instance.USER_FILE_FOLD;
        _fileDelCallback = new SolvodexJNI.CFileDeleteCallback(OnFileDelCallback);
        _pageturn = this.GetComponentInChildren<PageTurn>();
        _pageturn.OnPage = new PageTurn.OnPageDelegate(OnChangePage);
        _nodata = this.transform.Find("nodata").GetComponent<SolvodexUIRawImage>();
        _nodata.enabled = false;
        myScroller.Delegate = this;
        myScroller.gameObject.SetActive(true);
        _instance = this;
        // InitButton must run before SwitchClass, which returns early while _button is null.
        InitButton();
        LoadClassIcon();
        SwitchClass(0);

        // Created here; the first query is sent from Update, which Unity calls only after Start.
        _list = new List<LocalFileItemData>();
        _pkglist = new List<string>();
    }

    protected virtual void OnEnable()
    {
    
        // The same three handlers are removed in OnDisable, so messages reach this component only
        // while it is enabled.
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.PACKAGE_INSTALL_ACT, OnAndroidActionInstall);
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.NEW_DEVICE_MOUNTED, DoNewDeviceMount);
        GUIMessageCenter.GetInstance().RegisterGUIMessageHandler(MessageType.FILE_OPERATE_CALLBACK, OnFileOperateCallback);
      
        if (myScroller)
        {
            myScroller.gameObject.SetActive(true);
        }
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        // Runs once after each reset; class 0 asks for every file type.
        if (_bFirstRun)
        {
            SolvodexJNI.QueryLocalFiles(searchLocalFilePath, 0);
            _bFirstRun = false;
        }
    }
    protected virtual void OnDisable()
    {

        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.PACKAGE_INSTALL_ACT, OnAndroidActionInstall);
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.NEW_DEVICE_MOUNTED, DoNewDeviceMount);
        GUIMessageCenter.GetInstance().UnRegisterGUIMessageHandler(MessageType.FILE_OPERATE_CALLBACK, OnFileOperateCallback);
        // clear cache
        if (_dontClearCache)
        {
            _dontClearCache = false;
            return;
        }

        // Otherwise everything returns to its initial state: scroller hidden and emptied, class
        // all, delete mode off, and _bFirstRun set so the next enable queries again.
        myScroller.gameObject.SetActive(false);
        myScroller.ClearAll();
        _class = 0;
        SwitchClass(0);
        if (_nodata != null) _nodata.enabled = false;
        _bFirstRun = true;
        _delete = false;
        ShowDeleteIcon(true);
        _curImgIndex = 0; 
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return _list.Count;
    }
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every row has the same fixed height in scroller units.
        return 122.0f;
    }
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        LocalFileItemData data = GetFileItemData(dataIndex);
        // The as cast yields null for a view that is not a LocalFileItem, and that null is
        // returned unchanged.
        LocalFileItem cellView = scroller.GetCellView(_cellPrefab) as LocalFileItem;

        if (cellView != null)
        {
            cellView.ItemData = data;
            cellView.DataIndex = dataIndex;
            // Clicks go to OnClick, which chooses between opening and deleting by _delete.
            cellView.OnClickHandler = OnClick;
        }

        return cellView;
    }
    public LocalFileItemData GetFileItemData(int dataIndex)
    {
        // Returns null for an index at or past the end of _list.
        if (_list != null && dataIndex < _list.Count)
        {
            LocalFileItemData result = _list[dataIndex];
            // Stamps the current delete mode on the stored item each time a cell binds, so
            // recycled cells pick up the mode change.
            result.del = _delete;
            return result;
        }
        return null;  
    }

    // end Scroller Delegate

	void DoNewDeviceMount(MessageBase message)
    {
        // Re-runs the query with the current class after a new device is mounted; the result
        // arrives through OnFileOperateCallback.
        SolvodexJNI.QueryLocalFiles(searchLocalFilePath, _class);
    }
    /// <summary>
    /// Ceiling division: 25 items with pageSize 10 gives 2 full pages plus remainder 5, so 3 pages,
    /// while 20 gives 2. A pageSize of 0 throws DivideByZeroException.
    /// </summary>
    int CalcPageCount(int itemCount, int pageSize)
    {
        int pageCount = itemCount / pageSize;
        return ((itemCount % pageSize == 0) ? pageCount : (pageCount + 1));
    }

    void ProcessNoData()
    {
        // Shows the placeholder, hides the page turner and disables both the Delete and Finish
        // buttons.
        _nodata.enabled = true;
        _pageturn.OnVisible(false);
        _button[4].enabled = false;
        _button[5].enabled = false;
        myScroller.ClearAll();
    }

    void GetFileData(int count)
    {
        for (int i = 0; i < _filenum; i++)
        {
            LocalFileItemData itemdata = new LocalFileItemData();
            // The native call returns a pointer to an ANSI string. The string is copied into a
            // managed one before ReleasePointerMemory frees the pointer, so this order must hold.
            IntPtr p = SolvodexJNI.GetFilePath(i);
            itemdata.path = Marshal.PtrToStringAnsi(p);
            itemdata.size = SolvodexJNI.GetFileLength(i);
            itemdata.type = SolvodexJNI.GetFileType(i);

            SolvodexJNI.ReleasePointerMemory(p);
            _list.Add(itemdata);
        }

        // Reloads only after the whole list is built, so the scroller reads the final count.
        myScroller.ReloadData();

        // The page turner is hidden when every row fits on one page.
        if (myScroller.IsSingelPage())
        {
            _pageturn.OnVisible(false);
        }
    }
    void FileDeleted(bool success, string file)
    {
        if (success)
        {
            bool remove = false;
            Debug.Log("Delete File: " + _curfile.path + "success? " + success);
            // Matches on the path reported by the callback rather than _curfile, and removes only
            // the first match.
            for(int i = 0 ; i < _list.Count ; i++)
            {
                if (_list[i].path == file)
                {
                    _list.RemoveAt(i);
                    remove = true;
                    break;
                }
            }

            // A reported path that is no longer in _list leaves the list and the count untouched.
            if (remove)
            {
                _filenum--;
                if (_list.Count != 0)
                {
                    // Visible cells are refreshed with the DELETED tag instead of a full reload.
                    myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.DELETED);
                    if (myScroller.IsSingelPage())
                    {
                        _pageturn.OnVisible(false);
                    }
                }
                else
                {
                    // Removing the last item switches to the empty-state view.
                    myScroller.ClearAll();
                    ProcessNoData();
                }
            }
        }
        else
        {
            // launcher "cannot delete the current file"
        }
    }

    void OnAndroidActionInstall(MessageBase message)
    {
        MessageHandlePackage msg = message as MessageHandlePackage;
        Debug.Log("OnAndroidActionInstall " + msg.pkgName + "," + msg.returnCode);
        // Ignores install results for packages that were not started from this window.
        if (_pkglist.Exists(delegate (string key) {
            return key == msg.pkgName;
                    }) == false)
        {
                return;
        }

        // Removes a single entry for this package name.
        _pkglist.Remove(msg.pkgName);
        if (_popWindow != null)
        {
            transform.GetComponentInParent<LauncherApp>().ClosePopup(_popWindow);
            _popWindow = null;
        }

        // A returnCode of 1 is treated as success and offers to switch to the app window. Any
        // other code closes the popup and shows a tip with the code appended.
        if (msg.returnCode == 1)
        {
            YesOrNo(FileAccessType.ChangeWindow);
        }
        else
        {
            string content = LocalStrings.Instance().Get(24112) + LocalStrings.Instance().Get(37042) + ": " + msg.returnCode;
           
            Tips(content);
        }
    }
    void OnFileOperateCallback(MessageBase message)
    {
        MessageFileManager msg = message as MessageFileManager;
        // COUNT_IAMGE means the native query finished and GetTotalFileNum holds its count.
        if (msg.type == MessageFileManager.optype.COUNT_IAMGE)
        {
            _list.Clear();
            _filenum = SolvodexJNI.GetTotalFileNum();
            if (_filenum == 0)
            {
                ProcessNoData();
            }
            else
            {
                _nodata.enabled = false;
                _pageturn.OnVisible(true);
                // Only one of Delete or Finish is enabled, whichever matches the current _delete
                // mode.
                if (!_delete) _button[4].enabled = true;
                else _button[5].enabled = true;
                GetFileData(_filenum);
            }
        }
        else if (msg.type == MessageFileManager.optype.DELETE)
        {
            FileDeleted(msg.success, msg.file);
        }
    }

    void OnChangePage(int index)
    {
        // +1 snaps forward and -1 snaps back; any other value reuses the previous snap offsets.
        if (index == 1)
        {
            myScroller.snapWatchOffset = 1.0f;
            myScroller.snapCellCenterOffset = 0;
        }
        else if (index == -1)
        {
            myScroller.snapWatchOffset = -1.0f;
            myScroller.snapCellCenterOffset = -1.0f;
        }

        myScroller.snapUseCellSpacing = true;
        myScroller.Snap();

        // Visible cells are refreshed with the ENABLE tag after the snap.
        myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.ENABLE);
    }

    void InitButton()
    {
        _button = new SolvodexUISimpleButton[6];
        _button[0] = this.transform.Find("ClassAll").GetComponent<SolvodexUISimpleButton>();
        _button[0].OnClick = new SolvodexUISimpleButton.OnClickDelegate(OnAllClick);
        _button[1] = this.transform.Find("ClassVid").GetComponent<SolvodexUISimpleButton>();
        _button[1].OnClick = new SolvodexUISimpleButton.OnClickDelegate(OnVideoClick);
        _button[2] = this.transform.Find("ClassApk").GetComponent<SolvodexUISimpleButton>();
        _button[2].OnClick = new SolvodexUISimpleButton.OnClickDelegate(OnApkClick);
        _button[3] = this.transform.Find("ClassPic").GetComponent<SolvodexUISimpleButton>();
        _button[3].OnClick = new SolvodexUISimpleButton.OnClickDelegate(OnPictureClick);
        _button[4] = this.transform.Find("Delete").GetComponent<SolvodexUISimpleButton>();
        _button[4].OnClick = new SolvodexUISimpleButton.OnClickDelegate(OnDeleteClick);
        _button[5] = this.transform.Find("Finish").GetComponent<SolvodexUISimpleButton>();
        _button[5].OnClick = new SolvodexUISimpleButton.OnClickDelegate(OnFinishClick);
        // Finish stays disabled until delete mode is entered.
        _button[5].enabled = false;
    }
    void OnDeleteClick()
    {
        // From now on, a click on a cell deletes its file at once, with no confirmation step.
        _delete = true;
        myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.DELETE);
        ShowDeleteIcon(false);
    }

    void OnFinishClick()
    {
        _delete = false;
        myScroller.RefreshActiveCellViews(EnhancedScrollerCellView.RefreshTag.FINISH);
        ShowDeleteIcon(true);
    }

    void ShowDeleteIcon(bool show)
    {
        // Delete and Finish are always shown as a mutually exclusive pair.
        if (show)
        {
            _button[4].enabled = true;
            _button[5].enabled = false;
        }
        else
        {
            _button[4].enabled = false;
            _button[5].enabled = true;
        }
         
    }

    void OnAllClick()
    {
        _class = 0;
        // Each class button sets _class, sends the query and highlights its tab; the list itself
        // changes only when the reply message arrives.
        SolvodexJNI.QueryLocalFiles(searchLocalFilePath, 0);
        SwitchClass(0);
    }

    void OnVideoClick()
    {
        _class = 1;
        SolvodexJNI.QueryLocalFiles(searchLocalFilePath, 1);
        SwitchClass(1);
      
    }
    void OnApkClick()
    {
        _class = 2;
        SolvodexJNI.QueryLocalFiles(searchLocalFilePath, 2);
        SwitchClass(2);
       
    }
    void OnPictureClick()
    {
        _class = 3;
        SolvodexJNI.QueryLocalFiles(searchLocalFilePath, 3);
        SwitchClass(3);
        
    }
    void OnClick(LocalFileItemData rd)
    {
        Debug.Log(" OnClick " + rd.path);
        _curfile = rd;
        if (_delete)
        {
            // The result comes back through OnFileDelCallback and then FileDeleted.
            SolvodexJNI.DeleteLocalFile(_curfile.path, _fileDelCallback);
        }
        else
        {
            OnStart(rd);
        }
            
    }

    public List<string> GetImageList()
    {
        List<string> pathlist = new List<string>();
        for(int i = 0 ; i < _list.Count ; i++)
        {
            // Type 2 is treated as an image here, the same code OnStart uses.
            if (_list[i].type == 2) // image
                pathlist.Add(_list[i].path);
        }

        return pathlist;
    }

    public int GetCurImgIndex()
    {
        return _curImgIndex;
    }
    /// <summary>
    /// Finds the position of img among the images in _list order, or 0 if it is absent. For video,
    /// image A, apk, image B, opening B gives 1.
    /// </summary>
    void GeneCurImgIndex(string img)
    {
        _curImgIndex = 0;
        List<string> pathlist = GetImageList();
        for (int i = 0; i < pathlist.Count; i++)
        {
            if (pathlist[i] == img)
            {
                _curImgIndex = i;
                break;
            }
        }
    }

    void OnStart(LocalFileItemData file)
    {
        // Item type codes are 1 video, 2 image and 3 apk, which differ from the _class numbering
        // where 2 is apk and 3 is picture.
        if (file.type == 1) // video
        {
            // Marks the view to survive the next OnDisable before the viewer loads.
            DontClearCache();
            SceneLoader.Instance.LoadMovieCinema("file://" + file.path, string.Empty, FileUtils.GetFileName(file.path), this.gameObject);
        }
        else if(file.type == 2) // image
        {
            DontClearCache();
            GeneCurImgIndex(file.path);
            SceneLoader.Instance.LoadPicBrowser(file.path);
        }
        else if (file.type == 3) // apk
        {
            // An APK is installed only after the user confirms.
            YesOrNo(FileAccessType.Install);
        }
        else
        {
            Debug.LogError(" unknown file type:  " + file.type);
        }
    }
    void DontClearCache()
    {
        _dontClearCache = true;
        myScroller.DontClearCache();
    }
    protected void OnPopupClick(bool yesno)
    {
        Debug.Log("OnPopupClick " + yesno + "_curfile: " + _curfile.path);
        if (yesno == true)
        {
            switch (_curacstype)
            {
                // Reached only after a successful install: moves the app list to its last page and
                // activates the app window.
                case FileAccessType.ChangeWindow:
                    // change app UI to the last page 
                    LocalWindowManager.OffsetAppListLastPage();
                    LocalWindowManager.ActiveWindow(ManagerType.WINDOW_APP);
                    break;
                case FileAccessType.Install:
                        // The install is requested through a fixed launcher package. The package
                        // name read from the APK goes into _pkglist so OnAndroidActionInstall
                        // accepts the result.
                        string uri = "file://" + _curfile.path;
                        // install and launch the app by the launcher
                        SolvodexJNI.InstallAndroidApp("com.example.vrlauncher", uri);
                        IntPtr p = SolvodexJNI.GetPackageNameFromApk(_curfile.path);
                        _pkglist.Add(Marshal.PtrToStringAnsi(p));
                        SolvodexJNI.ReleasePointerMemory(p);
                        // A waiting popup stays up until the install result arrives or its timeout
                        // fires.
                        Waiting();
                    break;
            }
        }
        else
        {
            // nothing happen
        }
    }
    void LoadClassIcon()
    {
        // Index order matches the tab buttons 0–3.
        _iconFo[0] = Resources.Load("windows/filemanager/tag_all_fo") as Texture2D;
        _iconFo[1] = Resources.Load("windows/filemanager/tag_vid_fo") as Texture2D;
        _iconFo[2] = Resources.Load("windows/filemanager/tag_apk_fo") as Texture2D;
        _iconFo[3] = Resources.Load("windows/filemanager/tag_pic_fo") as Texture2D;

        _iconNo[0] = Resources.Load("windows/filemanager/tag_all") as Texture2D;
        _iconNo[1] = Resources.Load("windows/filemanager/tag_vid") as Texture2D;
        _iconNo[2] = Resources.Load("windows/filemanager/tag_apk") as Texture2D;
        _iconNo[3] = Resources.Load("windows/filemanager/tag_pic") as Texture2D;

    }
    void SwitchClass(int classId)
    {
        if (_button == null || _iconNo == null || _iconFo == null) return;
        // Resets all four tabs and then highlights the chosen one; classId must be 0–3.
        for (int i = 0; i < 4; i++)
        {
            _button[i].NormalImage = _iconNo[i];
        }
        _button[classId].NormalImage = _iconFo[classId];
        
    }

    /// <summary>
    /// Called when the waiting popup times out. The _pkglist entry is kept, so a late install
    /// result is still handled.
    /// </summary>
    protected void OnPopupCallback()
    {
        // close waiting popup
        if (_popWindow != null)
        {
            transform.GetComponentInParent<LauncherApp>().ClosePopup(_popWindow);
            _popWindow = null;
        }
    }
    /// <summary>
    /// Copies the native path into a managed string and reposts the result as a GUI message, so the
    /// list is changed in FileDeleted through the handler.
    /// </summary>
    void OnFileDelCallback(bool success, IntPtr curfile)
    {
        MessageFileManager msg = new MessageFileManager();
        msg.messageID = MessageType.FILE_OPERATE_CALLBACK;
        msg.success = success;
        msg.type = MessageFileManager.optype.DELETE;
        msg.file = Marshal.PtrToStringAnsi(curfile);
        GUIMessageCenter.GetInstance().PostGUIMessage(msg);
    }

    void Waiting()
    {
        WaitingData data = new WaitingData();
        data.title = LocalStrings.Instance().Get(51334);
        // Shown for 60000 showtime units; when that time expires, OnPopupCallback runs.
        data.showtime = 60000;
        data.timeoutCallback = new OnCallbackDelegate(OnPopupCallback);

        // Same position and 45-degree yaw as the yes/no popup in YesOrNo.
        Vector3 pos = new Vector3(1760, 30, 0);
        Quaternion up; up = new Quaternion();
        up = Quaternion.Euler(0, 45, 0);
        _popWindow = transform.GetComponentInParent<LauncherApp>().OpenPopupWaiting(_waitingPopup, pos, up, data);
    }

    void YesOrNo(FileAccessType acces)
    {
        bool background = false;
        // Stored so OnPopupClick knows which action the answer applies to.
        _curacstype = acces;
        YesNoData data = new YesNoData();

        switch (_curacstype)
        {
            case FileAccessType.Delete:
                data.yes = LocalStrings.Instance().Get(117);
                data.no = LocalStrings.Instance().Get(42001);
                data.title = LocalStrings.Instance().Get(125);
                break;
            case FileAccessType.ChangeWindow:
                data.yes = LocalStrings.Instance().Get(51017);
                data.no = LocalStrings.Instance().Get(51014);
                data.title = LocalStrings.Instance().Get(51412);
                // Only the ChangeWindow prompt passes background as true to OpenPopupYesNo.
                background = true;
                break;
            case FileAccessType.Install:
                data.yes = LocalStrings.Instance().Get(24038);
                data.no = LocalStrings.Instance().Get(51014);
                data.title = LocalStrings.Instance().Get(51413);
                break;
        }
       
        data.showtime = 30000;
        data.icontype = Icon_Type.No_Icon;
        data.onclick = new OnClickDelegate(OnPopupClick);

        Vector3 pos = new Vector3(1760, 30, 0);
        Quaternion up;
        up = new Quaternion();
        up = Quaternion.Euler(0, 45, 0);
        _popWindow = this.transform.GetComponentInParent<LauncherApp>().OpenPopupYesNo(_yesnoPopup, pos, up, data, background);
    }

    void Tips(string tips)
    {
        // Any tracked popup is closed before the notification is posted with a 2.0 duration.
        if (_popWindow != null)
        {
            transform.GetComponentInParent<LauncherApp>().ClosePopup(_popWindow);
            _popWindow = null;
        }

        GUIMessageCenter.GetInstance().PostGUIMessage(new MessagePopNotification(MessageType.POP_NOTIFICATION_TIPS, tips, 2.0f));

    }
}
