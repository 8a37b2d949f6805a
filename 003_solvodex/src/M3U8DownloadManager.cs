/*
 * Tracks video downloads as a list of M3U8FileInfo records, loaded from and saved to an XML config
 * file in the user data folder, plus a list of active M3U8Downloader objects capped at three.
 * AddDownLoadList and ResumeAll queue work, and StartDownloadTask starts at most one new
 * downloader per call, picking the first unfinished record in list order. Downloaders report
 * through DownloadCallback, whose handlers replace the stored record, rewrite the config and, on
 * completion, drop the downloader and start the next one. An item's state is never stored; it is
 * worked out each time from its counters and the active list.
 */
using System;
using System.Timers;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using solvodex;

public class M3U8DownloadManager
{
    /// <summary>
    /// Set on the first Instance() call, which is also the only place Init runs.
    /// </summary>
    private static M3U8DownloadManager _instance = null;

    public enum M3U8FileState
    {
        UnDownloaded,
        WaitToBeDownload,
        Downloading,
        Downloaded,
        Error = UnDownloaded    // the name VideoInfoWindow tests for a video not yet queued
    }

    private string m_m3u8cfgfile;
    private const string config_file = "m3u8config.xml";
    /// <summary>
    /// Upper bound on entries in _listDownload, checked by StartDownloadTask.
    /// </summary>
    private const int MAX_CONNECT_COUNT = 3;
    /// <summary>
    ///  Consists of each M3U8FileInfo with list. This member var will be saved to m3u8 config file;
    /// </summary>
    private List<M3U8FileInfo> _listFileInfo;
    /// <summary>
    /// Lock target for SaveConfigFile, so config writes from callbacks and public calls do not
    /// overlap.
    /// </summary>
    private UnityEngine.Object _configFileLock;
    /// <summary>
    /// Lock target that serializes DownloadCallback handling.
    /// </summary>
    private UnityEngine.Object _downloadCallbackLock;
    private List<M3U8Downloader> _listDownload;
    private M3U8DownloadCallback _OnDownloadStateChanged;
    private const float _diskMinLimit = 2f;

    /// <summary>
    /// A manager built with the public constructor skips Init and keeps null lists, so it cannot be
    /// used.
    /// </summary>
    public static M3U8DownloadManager Instance()
    {
        if (_instance == null)
        {
            _instance = new M3U8DownloadManager();
            _instance.Init();
        }

        return _instance;
    }

    public M3U8DownloadCallback OnDownloadStateChanged
    {
        get
        {
            return _OnDownloadStateChanged;
        }
        set
        {
            _OnDownloadStateChanged = value;
        }
    }

    public M3U8DownloadManager()
    {
    }

    private bool Init()
    {
        // The config path is USER_DATA_FOLD/m3u8config.xml, and SaveConfigFile writes to the same
        // path.
        m_m3u8cfgfile = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, config_file);
        if (File.Exists(m_m3u8cfgfile))
        {
            _listFileInfo = XmlSerializer.LoadFromXml(m_m3u8cfgfile, typeof(List<M3U8FileInfo>)) as List<M3U8FileInfo>;
        }

        // Covers a missing file and also a failed load, because LoadFromXml returns null on any
        // error.
        if (_listFileInfo == null)
        {
            _listFileInfo = new List<M3U8FileInfo>();
        }
        _listDownload = new List<M3U8Downloader>();
        _configFileLock = new UnityEngine.Object();
        _downloadCallbackLock = new UnityEngine.Object();

        return true;
    }

    public List<M3U8FileInfo> GetFileList()
    {
        return this._listFileInfo;
    }

    /// <summary>
    /// Finished when totalnum is known (nonzero) and downloadnum has reached it, e.g. 12/12.
    /// Downloading when an active downloader has this id, otherwise waiting. A 0/0 record counts as
    /// unfinished because its total is not known yet.
    /// </summary>
    public M3U8FileState GetM3U8FileState(string videoid)
    {
        for (int i = 0; i < _listFileInfo.Count; i++)
        {
            M3U8FileInfo item = _listFileInfo[i];
            if (videoid == item.id)
            {
                if (item.totalnum != 0 && item.downloadnum >= item.totalnum)
                {
                    return M3U8FileState.Downloaded;
                }
                for (int j = 0; j < _listDownload.Count; j++)
                {
                    M3U8Downloader download = _listDownload[j];
                    if (download.GetId() == videoid)
                    {
                        return M3U8FileState.Downloading;
                    }
                }
                return M3U8FileState.WaitToBeDownload;
            }
        }
        // Ids not in the list report UnDownloaded, which has the same value as Error.
        return M3U8FileState.UnDownloaded;
    }

    public void AddDownLoadList(M3U8FileInfo info)
    {
        // Only unknown ids are inserted, so re-adding an item does not duplicate it but still
        // triggers a start attempt. Inserting at index 0 makes the new item the first candidate
        // StartDownloadTask scans.
        if (GetM3U8FileState(info.id) == M3U8FileState.UnDownloaded)
        {
            _listFileInfo.Insert(0, info);
        }
        // On this branch the config is not written here; the callback handlers save it later.
        if (CheckDiskSpaceAvailable())
        {
            StartDownloadTask();
        }
        else
        {
            SendDiskFullMsg();
            SaveConfigFile();
        } 
    }

    private void StartDownloadTask()
    {
        // Starts at most one downloader per call, and none while three are active. Filling every
        // free slot needs repeated calls, as ResumeAll makes.
        if (_listDownload.Count < MAX_CONNECT_COUNT)
        {
            for (int i = 0; i < _listFileInfo.Count; i++)
            {
                M3U8FileInfo item = _listFileInfo[i];
                M3U8FileState state = GetM3U8FileState(item.id);
                // Skips finished and active records, so the first waiting record in list order is
                // chosen.
                if (state != M3U8FileState.Downloaded && state != M3U8FileState.Downloading)
                {
                    M3U8Downloader downloader = new M3U8Downloader(item);
                    // Progress and completion reports come back through this delegate into
                    // DownloadCallback.
                    downloader.downloadCallback = DownloadCallback;
                    _listDownload.Add(downloader);
                    break;
                }
            }
        }
    }

    private void DownloadCallback(M3U8FileInfo info, M3U8DownloadAction state)
    {
        // Handles one report at a time, so the record replacement and config save for one report
        // finish before the next begins. Actions other than the two below are ignored here.
        lock (_downloadCallbackLock)
        {
            switch (state)
            {
                case M3U8DownloadAction.UPDATE_CONFIG:
                    updateConfigHandle(info);
                    break;
                case M3U8DownloadAction.DOWNLOAD_ALL_FINISHED:
                    downloadHandle(info);
                    break;
            }
        }
    }

    private void updateConfigHandle(M3U8FileInfo info)
    {
        for (int i = 0; i < _listFileInfo.Count; i++)
        {
            if (_listFileInfo[i].id == info.id)
            {
                // The reported record replaces the stored one, so GetM3U8FileState and the saved
                // file see its new counters.
                _listFileInfo[i] = info;
                break;
            }
        }
        // Saved on every progress report, so the file always holds the latest counters.
        SaveConfigFile();
        if (!CheckDiskSpaceAvailable())
        {
            SendDiskFullMsg();
            PauseAll();
        }        
    }

    private void downloadHandle(M3U8FileInfo info)
    {
        for (int i = 0; i < _listFileInfo.Count; i++)
        {
            M3U8FileInfo item = _listFileInfo[i];
            if (item.id == info.id)
            {
                _listFileInfo[i] = info;
                // Removing the finished downloader frees a slot before StartDownloadTask checks
                // the limit.
                RemoveDownloadItem(info.id);
                SaveConfigFile();
                if (!CheckDiskSpaceAvailable())
                {
                    SendDiskFullMsg();
                    PauseAll();
                }
                else
                {
                    //start a new item
                    StartDownloadTask();
                }
                UnityEngine.Debug.Log("DOWNLOAD_ALL_FINISHED, id:" + info.id);
                break;
            }
        }
        // The listener is told even when the id was not found in the list.
        if (_OnDownloadStateChanged != null)
        {
            _OnDownloadStateChanged(info, M3U8DownloadAction.DOWNLOAD_ALL_FINISHED);
        }
    }

    private void SendDiskFullMsg()
    {
        GUIMessageCenter.GetInstance().PostGUIMessage(new MessagePopNotification(MessageType.POP_NOTIFICATION_TIPS, LocalStrings.Instance().Get(51429), 4.0f));
    }

    /// <summary>
    /// Returns true unconditionally, so the disk-full branches in callers are not taken.
    /// </summary>
    public bool CheckDiskSpaceAvailable()
    {
        bool isDiskAvailable = true;
        return isDiskAvailable;
    }

    /// <summary>
    /// Remove download from download list. 
    /// This function will remove all downloading data. Any downlaoding actions will be canceled.
    /// </summary>
    private void RemoveDownloadItem(string id)
    {
        // Only the first downloader with a matching id is aborted and removed.
        for (int i = 0; i < _listDownload.Count; i++)
        {
            M3U8Downloader download = _listDownload[i];
            if (download.GetId() == id)
            {
                download.AbortAllDownloadRequest(true);
                _listDownload.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Returns null for any id without an active downloader, including finished and waiting items.
    /// </summary>
    public M3U8Downloader GetDownloadingItem(string id)
    {
        for (int i = 0; i < _listDownload.Count; i++)
        {
            M3U8Downloader download = _listDownload[i];
            if (download.GetId() == id)
            {
                return download;
            }
        }
        return null;
    }

    public void NotifyDeleteItem(string id)
    {
        for (int i = 0; i < _listFileInfo.Count; i++)
        {
            M3U8FileInfo item = _listFileInfo[i];
            if (item.id == id)
            {
                // Checked before the record is removed, while its active downloader can still be
                // found.
                if (GetM3U8FileState(id) == M3U8FileState.Downloading)
                {
                    RemoveDownloadItem(id);
                }
                // Looks first for name.mp4 under the current media folder. Only when that file is
                // absent does it try the old-layout folder, deleting .ts before .mp4 and calling
                // MTPSynchronizationDelete for the file it deleted.
                string mediaPath = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, "media/" + item.name + ".mp4");
                if (File.Exists(mediaPath))
                {
                    File.Delete(mediaPath);
                }
                else
                {
                    mediaPath = solvodex.FileUtils.GetOldVer1Path() + "media/" + item.name;
                    if (File.Exists(mediaPath + ".ts"))
                    {
                        File.Delete(mediaPath + ".ts");
                        SolvodexJNI.MTPSynchronizationDelete(mediaPath + ".ts");
                    }
                    else if(File.Exists(mediaPath + ".mp4"))
                    {
                        File.Delete(mediaPath + ".mp4");
                        SolvodexJNI.MTPSynchronizationDelete(mediaPath + ".mp4");
                    }
                }
                // In the fallback case the logged path carries no extension.
                UnityEngine.Debug.Log("delete id:" + id + " and media file:" + mediaPath);
                _listFileInfo.RemoveAt(i);
                SaveConfigFile();

                // Deleting may free a download slot, so queued items get a chance to start.
                ResumeAll();
                break;
            }
        }
    }

    public void ResumeAll()
    {
        // With an empty list the disk check is skipped, since there is nothing to start.
        if (!CheckDiskSpaceAvailable() && _listFileInfo.Count > 0)
        {
            SendDiskFullMsg();
            return;
        }
        // Three calls are made because each StartDownloadTask call starts at most one downloader;
        // surplus calls do nothing.
        for (int i = 0; i < MAX_CONNECT_COUNT; i++)
		{
            StartDownloadTask();
        }
    }

    public void PauseAll()
    {
        // Records stay in _listFileInfo, so paused items report WaitToBeDownload afterwards and
        // ResumeAll can restart them.
        for (int i = 0; i < _listDownload.Count; i++)
        {
            M3U8Downloader download = _listDownload[i];
            download.AbortAllDownloadRequest(false);
            download.cleanFragmentFileAndRequest();
            download = null;
        }
        _listDownload.Clear();

        if (_OnDownloadStateChanged != null)
        {
            // The REFRESH notice carries an empty record, signalling a general refresh rather than
            // a change to one item.
            _OnDownloadStateChanged(new M3U8FileInfo(), M3U8DownloadAction.REFRESH);
        }
    }

    public void SaveConfigFile()
    {
        lock (_configFileLock)
        {
            // An empty list deletes the file instead of writing an empty list, so the next Init
            // starts fresh.
            if (_listFileInfo.Count > 0)
            {
                // An empty root name keeps the default root for List<M3U8FileInfo>, which matches
                // LoadFromXml because it reads without a root name.
                XmlSerializer.SaveToXml(m_m3u8cfgfile, _listFileInfo, typeof(List<M3U8FileInfo>), string.Empty);
            }
            else if (File.Exists(m_m3u8cfgfile)) 
            {
                File.Delete(m_m3u8cfgfile);
            }
        }
    }

    /// <summary>
    /// Counts records still to download: 5/10 and 0/0 count, 10/10 does not. This is exactly the
    /// set not in Downloaded state.
    /// </summary>
    public int GetCachedItemCount()
    {
        int count = 0;
        for (int i = 0; i < _listFileInfo.Count; i++)
        {
            M3U8FileInfo item = _listFileInfo[i];
            if (item.downloadnum < item.totalnum || item.totalnum == 0)
            {
                count++;
            }
        }
        return count;
    }
    
    /// <summary>
    /// Imports the config from the old media folder layout into the current list. It then renames
    /// the old file, so the File.Exists check fails next time, and saves the merged list.
    /// </summary>
    private void ReadOldVerData()
    {
        try
        {
            string appDataRoot = solvodex.FileUtils.GetOldVer1Path() + "media/";
            string configPath = appDataRoot + "m3u8config.xml";
            if (File.Exists(configPath) && ReadOldXML(configPath))
            {
                FileInfo fi = new FileInfo(configPath);
                string oldFileName = configPath + ".bak";
                // Appends .bak until the name is free, e.g. m3u8config.xml.bak, then
                // m3u8config.xml.bak.bak.
                while (File.Exists(oldFileName))
                {
                    oldFileName += ".bak";
                }
                fi.MoveTo(oldFileName);
                SaveConfigFile();
            }
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.Log("ReadOldVerData error! \n" + ex.StackTrace);
        }
    }

    private bool ReadOldXML(string filepath)
    {
        try
        {
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops loading from fetching external DTDs or entities.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(filepath);
            XmlNode nodeStreamList = xmlDoc.SelectSingleNode("files");
            if (nodeStreamList != null)
            {
                // Each child of the root files element becomes one record, with its id taken from
                // the id attribute.
                foreach (XmlNode node in nodeStreamList.ChildNodes)
                {
                    M3U8FileInfo info = new M3U8FileInfo();
                    // Non-element children such as comments make this cast throw, which ends the
                    // import with false. Records added before that point stay in the list.
                    XmlElement xmlElement = (XmlElement)node;
                    info.id = xmlElement.GetAttribute("id");
                    foreach (XmlNode items in node.ChildNodes)
                    {
                        if (items.Name == "downloadnum")
                        {
                            // int.Parse throws on non-numeric text, which also ends the import
                            // with false.
                            info.downloadnum = int.Parse(items.InnerText);
                        }
                        else if (items.Name == "totalnum")
                        {
                            info.totalnum = int.Parse(items.InnerText);
                        }
                        else if (items.Name == "name")
                        {
                            info.name = items.InnerText;
                        }
                        else if (items.Name == "image")
                        {
                            // The image field holds whatever FileUtils.SaveFileToLocal returns for
                            // the stored text.
                            info.image = solvodex.FileUtils.SaveFileToLocal(items.InnerText);
                        }
                    }
                    _listFileInfo.Add(info);
                }
            }
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.Log("ReadOldXML error! \n" + ex.StackTrace);
            return false;
        }
        return true;
    }
}
