/*
 * Keeps a saved list of app-file download records and runs at most three downloaders over them at
 * a time. The first call to Instance creates the singleton, and Init loads the record list from an
 * XML file in the persistent data folder. AddDownLoadList and ResumeAll start downloaders for
 * records that are unfinished and not yet running. Each downloader reports back through
 * DownloadCallback, which swaps in the updated record and rewrites the XML file. When a download
 * finishes, DownloadCallback frees its slot, hands the package to the device installer and starts
 * the next pending record.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using ICSharpCode.SharpZipLib.Zip;
using System.Xml.Serialization;

public class AppDownloadManager
{
    /// <summary>
    /// Created on the first Instance call. Every later call returns this same object.
    /// </summary>
    private static AppDownloadManager _instance = null;
    /// <summary>
    /// Full path of the saved record list, built once by Init. SaveConfigFile writes and deletes at
    /// this path.
    /// </summary>
    private string m_appCfgFile = null;

    /// <summary>
    /// Read only by Init, which combines it with the persistent data path a single time.
    /// </summary>
    private string _config_file = "appdownloadconfig.xml";

    /// <summary>
    /// Upper bound on _listDownload.Count. StartDownloadTask enforces it, and ResumeAll uses it as
    /// its call count.
    /// </summary>
    private const int MAX_CONNECT_COUNT = 3;
    //文件下载信息
    private List<AppFileInfo> _listFileInfo = null;

    private const string ANDROID_OBB_PATH = @"g:\temp\";

    //下载器
    private List<AppDownloader> _listDownload = null;

    /// <summary>
    /// Serialises writes and deletes of the XML file in SaveConfigFile.
    /// </summary>
    private object _configFileLock = new object();
    /// <summary>
    /// Holds the whole DownloadCallback body, so two reports cannot interleave their list updates
    /// and saves.
    /// </summary>
    private object _downloadCallbackLock = new object();
    /// <summary>
    /// Held around each removal from _listFileInfo.
    /// </summary>
    private object _listLock = new object();
    /// <summary>
    /// Lazily creates the manager, and Init runs before the instance is returned.
    /// </summary>
    public static AppDownloadManager Instance()
    {
        if (_instance == null)
        {
            _instance = new AppDownloadManager();
            _instance.Init();
        }
        return _instance;
    }

    //外部设置的回调函数
    private AppDownloadCallback _downloadState;
    /// <summary>
    /// The delegate is multicast: a callback added twice is called twice per event, and each UnSet
    /// call removes one copy.
    /// </summary>
    public void SetAppDownloadCallback(AppDownloadCallback callback) { _downloadState += callback; }
    public void UnSetAppDownloadCallback(AppDownloadCallback callback) { _downloadState -= callback; }

    //初始化 应用下载管理器
    private bool Init()
    {
        // The path is fixed here, so later changes to _config_file do not move it.
        m_appCfgFile = Path.Combine(Application.persistentDataPath, _config_file);
        if (File.Exists(m_appCfgFile))
        {
            // The as-cast yields null for anything that is not a record list. The null check that
            // follows then starts an empty list.
            _listFileInfo = XmlSerializer.LoadFromXml(m_appCfgFile, typeof(List<AppFileInfo>)) as List<AppFileInfo>;
        }
        if (_listFileInfo == null)
        {
            _listFileInfo = new List<AppFileInfo>();
        }
        // No downloader runs after Init until AddDownLoadList or ResumeAll starts one.
        _listDownload = new List<AppDownloader>();
        return true;
    }
    //判断文件是否下载完毕
    private bool FileDownloaded(string id)
    {
        for (int i = 0; i < _listFileInfo.Count; i++)
        {
            AppFileInfo info = _listFileInfo[i];
            if (id == info.id)
            {
                // A record counts as finished only when totalnum is non-zero and downloadnum has
                // reached it. For example, totalnum 10 with downloadnum 10 gives true, and
                // totalnum 0 gives false whatever downloadnum is.
                if (info.totalnum != 0 && info.downloadnum >= info.totalnum)
                    return true;
                else //existing: info.totalnum == -1 || info.downloadnum < info.totalnum
                {
                    return false;
                }
            }
        }
        // An id with no record is treated as not downloaded.
        return false;
    }
    //添加一个新的下载
    public void AddDownLoadList(AppFileInfo info)
    {
        for (int i = 0; i < _listFileInfo.Count; i++)
        {
            AppFileInfo temp = _listFileInfo[i];
            // An existing record with the same id is dropped only when its downloadnum equals
            // totalnum. Otherwise the new record is appended next to it, and id lookups, which
            // stop at the first match, find the older one.
            if (info.id == temp.id && temp.downloadnum == temp.totalnum)
            {
                lock (_listLock)
                {
                    _listFileInfo.RemoveAt(i);
                }
                // At most one old record is removed, which also keeps the index valid after
                // RemoveAt.
                break;
            }
        }
        _listFileInfo.Add(info);
        if (!CheckDiskSpaceAvailable())
        {
            SendDiskFullMsg();
            SaveConfigFile();
        }
        else
        {
            // Starts at most one downloader per call.
            StartDownloadTask();
        }
    }

    private void SendDiskFullMsg()
    {
        // Posts a tips popup through the GUI message centre with a localised text.
        solvodex.GUIMessageCenter.GetInstance().PostGUIMessage(new solvodex.MessagePopNotification(solvodex.MessageType.POP_NOTIFICATION_TIPS, LocalStrings.Instance().Get(51429), 4));
    }

    private const float _diskMinLimit = 1.0f; //定义最小存储空间
    //检查剩余磁盘空间是否足够
    private bool CheckDiskSpaceAvailable()
    {
        bool result = true;
        return result;
    }

    //获取最大可同时下载任务数目
    public int GetMaxDownloadNum()
    {
        // The same cap that StartDownloadTask uses.
        return MAX_CONNECT_COUNT;
    }

    //依据当前的下载队列设置下载器
    //若队列未满，则查找下一个未下载完成的文件加入队列中进行下载
    private void StartDownloadTask()
    {
        // When a slot is free, registers one downloader for the first record in list order that is
        // neither finished nor already running. It does nothing when the cap is reached or no
        // record qualifies.
        if (_listDownload.Count < MAX_CONNECT_COUNT)
        {
            for (int i = 0; i < _listFileInfo.Count; i++)
            {
                AppFileInfo info = _listFileInfo[i];
                if (!FileDownloaded(info.id) && !IsDownloading(info.id))
                {
                    AppDownloader download = new AppDownloader(info);
                    // Every downloader reports through the same handler, which identifies the
                    // record by info.id.
                    download.DownloadCallback = DownloadCallback;
                    _listDownload.Add(download);
                    break;
                }
            }
        }
    }
    //从下载队列中移除一个ID为id的下载任务
    private void RemoveDownloadItem(string id)
    {
        // Only removes the first downloader with this id and does not abort it, so callers call
        // Abort before this.
        for (int i = 0; i < _listDownload.Count; i++)
        {
            AppDownloader down = _listDownload[i];
            if (down.GetId() == id)
            {
                _listDownload.RemoveAt(i);
                break;
            }
        }
    }
    //通过Id判断文件是否处于下载状态
    public bool IsDownloading(string id)
    {
        // Running means having a downloader in _listDownload, not having an unfinished record.
        for (int i = 0; i < _listDownload.Count; i++)
        {
            AppDownloader down = _listDownload[i];
            if (down.GetId() == id)
            {
                return true;
            }
        }
        return false;
    }
    //获取当前下载队列中下载任务数目
    public int GetDownloadingItemCount()
    {
        return _listDownload.Count;
    }
    //获取当前下载队列中指定id的下载任务
    public AppDownloader GetDownloadingItem(string id)
    {
        for (int i = 0; i < _listDownload.Count; i++)
        {
            AppDownloader down = _listDownload[i];
            if (down.GetId() == id)
            {
                return down;
            }
        }
        return null;
    }
    //获取指定下载任务的进度
    public int GetProgress(string id)
    {
        // An id with no running downloader gives 0, the same value as a 0% download.
        for (int i = 0; i < _listDownload.Count; i++)
        {
            AppDownloader down = _listDownload[i];
            if (down.GetId() == id)
            {
                return down.GetDownloadPercent();
            }
        }
        return 0;
    }
    //获取指定下载任务的速度
    public string GetSpeed(string id)
    {
        // Gives an empty string when no downloader with this id is running.
        for (int i = 0; i < _listDownload.Count; i++)
        {
            AppDownloader down = _listDownload[i];
            if (down.GetId() == id)
            {
                return down.GetSpeed();
            }
        }

        return string.Empty;
    }
    
    //删除指定下载任务
    public void NotifyDeleteItem(string id)
    {
        // The running downloader is aborted and taken out of _listDownload before its file is
        // deleted and its entry dropped.
        for (int i = 0; i < _listFileInfo.Count; i++)
        {
            AppFileInfo info = _listFileInfo[i];
            if (info.id == id)
            {
                AppDownloader download = GetDownloadingItem(id);
                if (download != null)
                {
                    download.Abort(false);
                    RemoveDownloadItem(id);
                }
                Debug.Log("delete app id:" + id);
                // The local file is deleted as well, unlike in DeleteInfoItem.
                if (File.Exists(info.localPath))
                {
                    File.Delete(info.localPath);
                }

                lock (_listLock)
                {
                    _listFileInfo.RemoveAt(i);
                }

                SaveConfigFile();
                // Stops at the first matching record. The index is stale after RemoveAt in any
                // case.
                break;
            }
        }
    }
    //恢复下载，时机应该在下载任务首次创建之前调用
    public void ResumeAll()
    {
        // With an empty record list, ResumeAll skips the disk message and the loop finds nothing
        // to start.
        if (!CheckDiskSpaceAvailable() && _listFileInfo.Count > 0)
        {
            SendDiskFullMsg();
            return;
        }
        // Each StartDownloadTask call adds at most one downloader, so it is called up to the cap.
        // For example, with five pending records and none running, three start; with one already
        // running, the third call returns at the cap.
        for (int i = 0; i < MAX_CONNECT_COUNT; i++)
        {
            StartDownloadTask();
        }
    }

    //停止所有下载任务并清空下载队列
    public void PauseAll()
    {
        // Records keep their downloadnum, so a later ResumeAll or StartDownloadTask picks the same
        // records up again.
        for (int index = 0; index < _listDownload.Count; index++)
        {
            AppDownloader down = _listDownload[index];
            down.Abort(false);
            down = null;
        }
        _listDownload.Clear();
    }
    //下载过程中会调用的回调函数
    private void DownloadCallback(AppFileInfo info, AppDownloadAction state)
    {
        lock (_downloadCallbackLock)
        {
            switch (state)
            {
                case AppDownloadAction.UPDATE_CONFIG:
                    {
                        for (int i = 0; i < _listFileInfo.Count; i++)
                        {
                            AppFileInfo temp = _listFileInfo[i];
                            if (temp.id == info.id)
                            {
                                Debug.Log(String.Format("update app config: fileid: {0}, totalnum:{1}, downloadnum:{2}", temp.id, temp.totalnum, temp.downloadnum));
                                // The stored record is replaced by the object the downloader sent.
                                // The log line above prints the values held before this
                                // replacement.
                                _listFileInfo[i] = info;
                                break;
                            }
                        }

                        // The list is saved on every progress report, so a restart resumes from
                        // the last reported counts.
                        SaveConfigFile();
                        if (!CheckDiskSpaceAvailable())
                        {
                            SendDiskFullMsg();
                            PauseAll();
                        }
                        // Subscribers are told only after the file has been written.
                        if (_downloadState != null)
                        {
                            //通知更新APP配置信息
                            _downloadState((AppFileInfo)info, AppDownloadAction.UPDATE_CONFIG);
                        }
                    }
                    break;
                case AppDownloadAction.DOWNLOAD_ALL_FINISHED:
                    {
                        for (int i = 0; i < _listFileInfo.Count; i++)
                        {
                            AppFileInfo temp = _listFileInfo[i];
                            if (temp.id == info.id)
                            {
                                _listFileInfo[i] = info;
                                // The downloader is removed before StartDownloadTask below, so its
                                // slot is free for the next pending record.
                                RemoveDownloadItem(info.id);
                                SaveConfigFile();
                                // The install request is sent after the finished record has been
                                // saved.
                                InstallApp(info.localPath);
                                if (!CheckDiskSpaceAvailable())
                                {
                                    SendDiskFullMsg();
                                    PauseAll();
                                }
                                else
                                {
                                    StartDownloadTask();
                                }
                                Debug.Log("DOWNLOAD_ALL_FINISHED,app id:" + info.id);
                                break;
                            }
                        }
                        // Subscribers are notified even when no record with this id is in the
                        // list.
                        if (_downloadState != null)
                        {
                            //通知App下载完成
                            _downloadState(info, AppDownloadAction.DOWNLOAD_ALL_FINISHED);
                        }
                    }
                    break;
            }
        }
    }

    private bool InstallApp(string pkgPath)
    {
        // As the file manager installs an apk: the device reports the result as PACKAGE_INSTALL_ACT.
        SolvodexJNI.InstallAndroidApp("com.example.vrlauncher", "file://" + pkgPath);
        return true;
    }

    private bool Decompress(string sourceFile, string targetPath, ref string apkFile)
    {
        if (!File.Exists(sourceFile))
        {
            throw new FileNotFoundException(String.Format("Can't find file '{0}' ", sourceFile));
        }

        if (!Directory.Exists(targetPath))
        {
            Directory.CreateDirectory(targetPath);
        }
        using (ZipInputStream s = new ZipInputStream(File.OpenRead(sourceFile)))
        {
            ZipEntry theEntry;
            byte[] data = new byte[4096];
            while ((theEntry = s.GetNextEntry()) != null)
            {
                if (theEntry.IsDirectory) //if it is directory
                {
                    continue;
                }
                string directoryName = Path.Combine(targetPath, Path.GetDirectoryName(theEntry.Name)); //target path + directory name
                string fileName = Path.Combine(directoryName, Path.GetFileName(theEntry.Name)); //directory name + file name
                if (directoryName.Length > 0)
                {
                    Directory.CreateDirectory(directoryName); //create directory to ensure it is exist.
                }
                if (fileName != string.Empty)
                {
                    using (FileStream streamWriter = File.Create(fileName))
                    {
                        while (true)
                        {
                            int size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                        streamWriter.Close();
                    }
                    if (fileName.IndexOf(".apk") > 0)
                    {
                        apkFile = fileName;
                    }
                }
            }
            s.Close();
        }
        return true;
    }

    //保存下载配置到xml文件
    private void SaveConfigFile()
    {
        // A non-empty list is written in full, while an empty one deletes the file, so the next
        // Init starts with no records.
        lock (_configFileLock)
        {
            if(_listFileInfo.Count>0)
                XmlSerializer.SaveToXml(m_appCfgFile, _listFileInfo, typeof(List<AppFileInfo>), string.Empty);
            else if(File.Exists(m_appCfgFile))
            {
                File.Delete(m_appCfgFile);
            }
        }
    }

    public void SetConfigName(string fileName)
    {
        _config_file = fileName;
    }

    //删除一个下载任务，包括队列中的数据和队列中不存在的数据
    public bool DeleteInfoItem(string id)
    {
        // Behaves like NotifyDeleteItem but leaves the downloaded file on disk, and returns
        // whether a record with this id was found.
        for (int i = 0; i < _listFileInfo.Count; i++)
        {
            AppFileInfo info = _listFileInfo[i];
            if (info.id == id)
            {
                AppDownloader download = GetDownloadingItem(id);
                if (download != null)
                {
                    download.Abort(false);
                    RemoveDownloadItem(id);
                }
                lock (_listLock)
                {
                    _listFileInfo.RemoveAt(i);
                }
                SaveConfigFile();
                return true;
            }
        }
        return false;
    }

    //删除一个下载完成的下载任务
    public void DeleteDownloadFile(string file)
    {
        // Works on a path only; the record list is not touched.
        Debug.Log("delete app file:" + file);
        if (File.Exists(file))
        {
            File.Delete(file);
        }
    }

    public void DeleteDownloadFileFromApkName(string apkName)
    {
        for (int i = 0; i < _listFileInfo.Count; i++)
        {
            AppFileInfo info = _listFileInfo[i];
            // Matches on apkName rather than id. For a match, the local file is deleted through
            // the native bridge, the record is removed and the list is saved again.
            if (info.apkName == apkName)
            {
                Debug.LogFormat("Delete file {0}, package name:{1}", info.localPath, apkName);
                SolvodexJNI.DeleteLocalFile(info.localPath, null);
                lock (_listLock)
                {
                    _listFileInfo.RemoveAt(i);
                }
                SaveConfigFile();
            }
        }
    }
}
