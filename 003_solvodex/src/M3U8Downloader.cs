/*
 * Downloads a playlist video one segment at a time, appending every segment's bytes to a single
 * file that gets an .mp4 suffix when done. The constructor starts a chain of HTTP requests: a
 * server timestamp, then a play-URL request whose URL the native bridge encrypts, then the
 * playlist itself. Failed steps in the chain retry themselves. The playlist is parsed into a queue
 * of segment URLs, and segments already counted in downloadnum are dropped from it.
 * downLoadM3U8Fragments streams the head of the queue, OnFragmentDownloaded writes each chunk, and
 * when the segment completes it moves on. Progress is kept in the shared M3U8FileInfo and reported
 * through the callback, and a timer turns written byte counts into a speed string.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using System.IO;
using UnityEngine;
using System.Threading;
using solvodex;
using System.Runtime.InteropServices;

public class M3U8Downloader
{
    /// <summary>
    /// The three request fields are set when a request is sent and cleared in its handler or
    /// cleanup. AbortAllDownloadRequest therefore only aborts requests that are still pending.
    /// </summary>
    private HTTPRequest _requestM3U8Content;
    private HTTPRequest _requestM3U8SegFile;
    private HTTPRequest _requestVideoUrl;

    /// <summary>
    /// Record shared with the caller. totalnum and downloadnum are changed here and passed back in
    /// every callback.
    /// </summary>
    private M3U8FileInfo _fileInfo;

    /// <summary>
    /// Segments not yet saved, in playlist order. Index 0 is the segment being requested.
    /// </summary>
    private List<DownLoadInfo> _listM3U8Segments;

    //下载回调函数
    private M3U8DownloadCallback _downloadCallback;

    //下载视频存放目录
    private const string _saveFolder = "media/";

    /// <summary>
    /// 512 KB chunks for streamed segment responses. Processing callbacks deliver data in pieces of
    /// about this size.
    /// </summary>
    private int fragmentSize = 1024 * 512;

    /// <summary>
    /// Set in LoadVideoUrlData. GetM3U8Content does nothing while it is empty.
    /// </summary>
    private string m3u8Url = string.Empty;
    /// <summary>
    /// Local path derived from the playlist URL. It is used only for deletion when aborting with
    /// cleanFile.
    /// </summary>
    private string m3u8path = string.Empty;

    /// <summary>
    /// Both the timer period and the divisor in the speed calculation.
    /// </summary>
    private const int SPD_INTERVAL_SEC = 4;
    private string _downloadSpeed = "0 KB/s";
    /// <summary>
    /// Bytes written since the last timer tick. The tick resets it to zero.
    /// </summary>
    private int _downloadDataLength;
    /// <summary>
    /// Created when the playlist starts downloading and disposed in cleanFragmentFileAndRequest.
    /// </summary>
    private Timer FileDownloadSpeed;

    private object writeLocker = new object();    //写入文件锁
    /// <summary>
    /// Set when writing a chunk throws. It is checked when the segment finishes, and reset before
    /// each request.
    /// </summary>
    private bool _writeFailed;
    /// <summary>
    /// Length of the output file at the last completed segment, or -1 when that length must be read
    /// from disk. For example, the file is 3000 bytes and this is -1, so the next request records
    /// 3000. If 1000 bytes of a segment are then written before it fails, the retry sees 4000 bytes
    /// and cuts the file back to 3000.
    /// </summary>
    private long _committedLength = -1;

    /// <summary>
    /// Path in the media folder named after the last URL component of the current segment. It is
    /// deleted before each request and during cleanup.
    /// </summary>
    private string _mediaM3U8SegFile = string.Empty;

    public M3U8Downloader(M3U8FileInfo info)
    {
        _listM3U8Segments = new List<DownLoadInfo>();
        _fileInfo = info;
        // Construction starts the network chain at once.
        GetVideoUrl(info.id);
    }

    #region 下载回调

    public M3U8DownloadCallback downloadCallback
    {
        set { _downloadCallback = value; }
        get { return _downloadCallback; }
    }

    #endregion 下载回调

    #region 属性访问接口

    public string GetId()
    {
        return _fileInfo.id;
    }

    //获取下载进度，按已下载分片数与总分片数计算
    public int GetDownloadPercent()
    {
        // Counts segments, not bytes. For example, 3 of 8 gives 0.375 and returns 37. The result
        // is capped at 100, and an unknown total (0) gives 0.
        if (_fileInfo.totalnum > 0)
        {
            float percent = (float)_fileInfo.downloadnum / _fileInfo.totalnum;
            if (percent > 1.0f)
            {
                percent = 1.0f;
            }
            return (int)(percent * 100);
        }
        return 0;
    }

    //获取速度
    public string GetSpeed()
    {
        // Written by the timer thread and read here without a lock.
        return _downloadSpeed;
    }


    #endregion 属性访问接口

    #region 下载流程
    private void GetVideoUrl(string id)
    {
            string PlayUrl =  "http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.mediastore.example/system/getMovieUrl?id="+id;	            
            string timestamp = string.Empty;
            HTTPRequest time_request = new HTTPRequest(new Uri("http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.mediastore.example/common/getTimestamp"), (time_req, time_resp) =>
            {
                // The server's timestamp is preferred, and a local one is used when that request
                // fails.
                if (time_req.State == HTTPRequestStates.Finished && time_resp.IsSuccess)
                {
                    Debug.Log("m3u8 timestamp successfully!");
                    timestamp = time_resp.DataAsText;
                    
                }
                else
                {
                    Debug.Log("m3u8 timestamp failed! Use local timestamp instead");
                    timestamp = ResourceManager.getLocalTimeStamp(true).ToString();
                }

                // The native call returns an unmanaged ANSI string. It is copied into a managed
                // string first, then the pointer is released and must not be used after that.
                System.IntPtr ptr = SolvodexJNI.GetEncryptUrl(PlayUrl, timestamp, Application.version);
                string RequestUrl = Marshal.PtrToStringAnsi(ptr);
                SolvodexJNI.ReleasePointerMemory(ptr);

                _requestVideoUrl = new HTTPRequest(new Uri(RequestUrl), OnVideoUrlLoaded);
                _requestVideoUrl.Send();
            });
            time_request.Send();            
               
        
    }
    private void OnVideoUrlLoaded(HTTPRequest req, HTTPResponse resp)
    {
        // Cleared first so AbortAllDownloadRequest does not try to abort a completed request.
        _requestVideoUrl = null;
        switch (req.State)
        {
            case HTTPRequestStates.Finished:
                {
                    // Finished is taken as enough here; the body is parsed without checking
                    // IsSuccess.
                    LoadVideoUrlData(resp.DataAsText);
                }
                break;
            case HTTPRequestStates.Aborted:
                {
                    Debug.Log("Request M3U8File Aborted");
                }
                break;
            default:
                {
                    Debug.Log("Request M3U8Url failed or encounter an error.state: " + req.State);
                    Debug.LogError(req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : ("No Exception"));
                    // Restarts the whole chain, the timestamp request included.
                    GetVideoUrl(_fileInfo.id);
                }
                break;
        }
    }

    public void LoadVideoUrlData(string data)
    {
        if (string.IsNullOrEmpty(data))
            return;
        VideoInfo videoinfo = new VideoInfo();
        JsonDataParser.GetVideoPlayUrl(data, videoinfo);
        // The HD source wins when present. When neither source is set, the chain stops here with
        // no callback.
        string url = string.IsNullOrEmpty(videoinfo.szHDSource) ? videoinfo.szSDSource : videoinfo.szHDSource;
        if (string.IsNullOrEmpty(url))
        {
           
            return;
        }
        m3u8Url = url;
        //find the full name
        Uri m3u8uri = new Uri(url);
        
        m3u8path = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, _saveFolder + m3u8uri.AbsolutePath);
        // Creates the media folder that every later path in this class uses.
        if (!Directory.Exists(Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, _saveFolder)))
        {
            Directory.CreateDirectory(Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, _saveFolder));
        }

        GetM3U8Content();
    }

    //请求m3u8文件，并使用chound回调请求
    private void GetM3U8Content()
    {
        if (string.IsNullOrEmpty(m3u8Url)) return;
        _requestM3U8Content = new HTTPRequest(new Uri(m3u8Url), OnM3U8ContentLoaded);
        // Setup is called before each Send.
        HTTPManager.Setup();
        _requestM3U8Content.Send();
    }

    //m3u8文件请求回调，请求失败时重新请求
    private void OnM3U8ContentLoaded(HTTPRequest req, HTTPResponse resp)
    {
        _requestM3U8Content = null;
        switch (req.State)
        {
            case HTTPRequestStates.Finished:
                {
                    // A non-success reply is only logged, and the chain ends without a retry.
                    if (resp.IsSuccess)
                    {
                        StartDownloadUrlFile(m3u8Url, resp.DataAsText);
                    }
                    else
                    {
                        Debug.LogWarning(String.Format("Request finished Successfully, but the server sent an error. State {0}",
                            req.State));
                    }
                }
                break;
            case HTTPRequestStates.Aborted:
                {
                    Debug.Log("Request M3U8File Aborted");
                }
                break;
            default:
                {
                    Debug.Log("Request M3U8File failed or encounter an error.state: " + req.State);
                    Debug.LogError(req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : ("No Exception"));
                    GetM3U8Content();
                }
                break;
        }
    }

    private void StartDownloadUrlFile(string url, string m3u8Content)
    {
        // The first tick fires immediately (due time 0), then one every four seconds on a
        // thread-pool thread.
        FileDownloadSpeed = new Timer(ThreadTimerCallback, null, 0, SPD_INTERVAL_SEC * 1000);
        // The queue must be filled before the first segment request reads its head.
        InitM3U8SegmentsList(url, m3u8Content);
        downLoadM3U8Fragments();
    }

    //依据m3u8文件的内容提取其中的请求数据文件链接
    private void InitM3U8SegmentsList(string baseUrl, string m3u8Content)
    {
        int keyIndex = 0;
        int downLoadCount = 0;
        _fileInfo.totalnum = 0;
        string downURLString;
        string urlString;
        //the url like /media/xxxx/01234560/xxxx.ts
        Uri uri = new Uri(baseUrl);
        // The port is written out only when it is not 80.
        if (uri.Port != 80)
        {
            urlString = uri.Scheme + "://" + uri.Host + ":" + uri.Port + "/";
        }
        else
        {
            urlString = uri.Scheme + "://" + uri.Host + "/";
        }
        while ((keyIndex = m3u8Content.IndexOf("#EXTINF:", keyIndex)) > 0)
        {
            downURLString = urlString;
            int beginIndex = m3u8Content.IndexOf('\n', keyIndex) + 1;
            keyIndex = m3u8Content.IndexOf('\n', beginIndex);
            string fileName = m3u8Content.Substring(beginIndex, keyIndex - beginIndex);
            downURLString = (fileName.IndexOf("http") != -1) ? fileName : (downURLString + fileName);
            downLoadCount++;
            DownLoadInfo info = new DownLoadInfo();
            info.url = downURLString;
            info.number = downLoadCount;
            info.id = downLoadCount.ToString();
            _listM3U8Segments.Add(info);
        }

        // 移除已下载分片
        for (int i = 0; i < _fileInfo.downloadnum; i++)
        {
            _listM3U8Segments.RemoveAt(0);
        }

        // totalnum is set only after parsing, and stays 0 while the loop runs.
        _fileInfo.totalnum = downLoadCount;
    }

    //依据请求数据文件链接下载
    private void downLoadM3U8Fragments()
    {
        if (_listM3U8Segments.Count == 0)
        {
            // The finish path needs a callback, at least one saved segment, and downloadnum
            // reaching totalnum; only then is the file renamed and DOWNLOAD_ALL_FINISHED sent.
            // Cleanup runs in either case and stops the speed timer.
            if (_downloadCallback != null && _fileInfo.downloadnum > 0 && _fileInfo.downloadnum >= _fileInfo.totalnum)
            {
                ReNameFile(_fileInfo.name);
                _downloadCallback(_fileInfo, M3U8DownloadAction.DOWNLOAD_ALL_FINISHED);
            }
            cleanFragmentFileAndRequest();
            return;
        }

        // The head of the queue is requested again on every retry until it completes.
        DownLoadInfo downInfo = _listM3U8Segments[0];
        Uri uri = new Uri(downInfo.url);
        _requestM3U8SegFile = new HTTPRequest(uri, OnFragmentDownloaded);
        string fileName = uri.AbsolutePath;
        int index = fileName.LastIndexOf('/') + 1;
        fileName = fileName.Substring(index, fileName.Length - index);
        _mediaM3U8SegFile = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, _saveFolder + fileName);

        if (File.Exists(_mediaM3U8SegFile))
        {
            Debug.Log("To download name is " + _mediaM3U8SegFile);
            File.Delete(_mediaM3U8SegFile);
        }

        // Output file without extension; ReNameFile adds .mp4 at the end.
        string savedFile = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, _saveFolder + _fileInfo.name);
        // Restores the file to the last segment boundary before a request. A missing file means no
        // bytes are committed, an unknown boundary is read from the current length, and any bytes
        // beyond a known boundary are cut off.
        if (!File.Exists(savedFile))
        {
            _committedLength = 0;
        }
        else if (_committedLength < 0)
        {
            _committedLength = new FileInfo(savedFile).Length;
        }
        else if (new FileInfo(savedFile).Length > _committedLength)
        {
            using (FileStream cutFs = File.Open(savedFile, FileMode.Open))
            {
                cutFs.SetLength(_committedLength);
            }
        }
        _writeFailed = false;

        _requestM3U8SegFile.DisableCache = true;
        // With streaming on, OnFragmentDownloaded is called repeatedly in the Processing state as
        // chunks arrive.
        _requestM3U8SegFile.UseStreaming = true;
        _requestM3U8SegFile.StreamFragmentSize = fragmentSize;
        HTTPManager.Setup();
        _requestM3U8SegFile.Send();
    }

    //将请求返回的数据分片写入磁盘
    private void OnFragmentDownloaded(HTTPRequest req, HTTPResponse resp)
    {
        switch (req.State)
        {
            case HTTPRequestStates.Processing:
                {
                    // Integer division accepts any 2xx code; for example, 206 / 100 is 2.
                    if (resp.StatusCode / 100 == 2)
                    {
                        WriteFragmentDataToFile(resp.GetStreamedFragments());
                    }
                }

                break;
            case HTTPRequestStates.Finished:
                {
                    if (resp.StatusCode / 100 == 2)
                    {
                        if (resp.IsSuccess)
                        {
                            WriteFragmentDataToFile(resp.GetStreamedFragments());
                            // The head is not removed, so the same segment is requested again.
                            // Before that request, downLoadM3U8Fragments cuts off the partly
                            // written bytes.
                            if (_writeFailed)
                            {
                                Debug.LogError("Request DownloadSegfile data could not be saved: " + req.CurrentUri);
                                _requestM3U8SegFile = null;
                                downLoadM3U8Fragments();
                                break;
                            }
                            // The file now ends on a segment boundary, so the next request reads
                            // its length as the new committed length.
                            _committedLength = -1;
                            if (_listM3U8Segments.Count > 0)
                            {
                                _listM3U8Segments.RemoveAt(0);
                                _fileInfo.downloadnum++;
                                // Reaching totalnum empties the queue, so the next
                                // downLoadM3U8Fragments call takes the finish path.
                                if (_fileInfo.downloadnum == _fileInfo.totalnum)
                                {
                                    _listM3U8Segments.Clear();
                                }
                            }
                            if (resp.IsStreamingFinished)
                            {
                                _requestM3U8SegFile = null;
                                // For the last segment, this call sends DOWNLOAD_ALL_FINISHED
                                // before the UPDATE_CONFIG below.
                                downLoadM3U8Fragments();
                            }
                            if (_downloadCallback != null)
                            {
                                // Sent after each completed segment, carrying the new downloadnum.
                                _downloadCallback(_fileInfo, M3U8DownloadAction.UPDATE_CONFIG);
                            }
                            Debug.Log("listSeg count: " + _listM3U8Segments.Count + " download num:" + _fileInfo.downloadnum + " seg url:" + req.CurrentUri);
                        }
                        else //请求成功，但是没有找到数据
                        {
                            // A 2xx reply that is not a success retries the same segment.
                            string urlInfo = String.Format("Request DownloadSegfile finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                              resp.StatusCode,
                              resp.Message,
                              resp.DataAsText);
                            Debug.LogError(urlInfo);
                            _requestM3U8SegFile = null;
                            downLoadM3U8Fragments();
                        }
                    }
                    else
                    {
                        Debug.LogError(String.Format("Request DownloadSegfile failed. Status Code: {0}-{1}", resp.StatusCode, resp.Message));
                        _requestM3U8SegFile = null;
                        downLoadM3U8Fragments();
                    }
                }
                break;
            case HTTPRequestStates.Aborted:
                {
                    // An abort only cleans up, with no retry.
                    cleanFragmentFileAndRequest();
                    Debug.Log("Request DownloadSegfile Aborted");
                }
                break;
            default:
                {
                    Debug.LogFormat("Request DownloadSegfile [{0}] failed or encounter an error.state:[{1}]", req.Uri, req.State);
                    Debug.LogError(req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : ("No Exception"));
                    // Cleanup aborts and drops the request and deletes the temporary segment path
                    // before the same segment is tried again.
                    cleanFragmentFileAndRequest();
                    downLoadM3U8Fragments();
                }
                break;
        }
    }

    private void WriteFragmentDataToFile(List<byte[]> fragments)
    {
        // The lock serialises appends to the output file. Bytes are also counted toward the speed
        // window.
        lock (writeLocker)
        {
            try
            {
                //http does not support partial range
                if (fragments != null && fragments.Count > 0)
                {
                    // Data is appended. Partial bytes of a segment cut off partway are cut from
                    // the file before the segment is requested again.
                    FileStream fs = File.Open(Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, _saveFolder + _fileInfo.name), FileMode.Append);
                    Debug.Log("fs name is " + Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, _saveFolder + _fileInfo.name));
                    for (var i = 0; i < fragments.Count; i++)
                    {
                        fs.Write(fragments[i], 0, fragments[i].Length);
                        _downloadDataLength += fragments[i].Length;
                    }
                    fs.Close();
                }
            }
            catch (IOException exp)
            {
                // Failures are recorded rather than thrown, so the Finished handler can retry the
                // segment.
                _writeFailed = true;
                Debug.LogError("Save IOException:" + exp.Message + "\n " + exp.StackTrace);
            }
            catch (Exception ioexp)
            {
                _writeFailed = true;
                Debug.LogError("Save Exception:" + ioexp.Message + "\n " + ioexp.StackTrace);
            }
        }
    }

    //获取下载速度的定时回调
    private void ThreadTimerCallback(object state)
    {
        // Uses decimal units over the fixed window. For example, 2,000,000 bytes gives 500,000 B/s
        // and shows 500.0 KB/s, while 6,000,000 bytes shows 1.5 MB/s.
        float download_spd = (float)_downloadDataLength / SPD_INTERVAL_SEC;

        //单位换算
        if (download_spd > 1000 * 1000)
        {
            _downloadSpeed = string.Format("{0:F1} MB/s", (download_spd / 1000 / 1000));
        }
        else
        {
            _downloadSpeed = string.Format("{0:F1} KB/s", (download_spd / 1000));
        }
        _downloadDataLength = 0;
    }

    //下载完成将相应文件重命名
    //无分片
    private void ReNameFile(string name)
    {
        string fileName = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, _saveFolder + name);
        string newFileName = Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, _saveFolder + name) + ".mp4";
        // The target is removed first because FileInfo.MoveTo throws when the destination already
        // exists.
        if (File.Exists(newFileName))
        {
            File.Delete(newFileName);
        }

        FileInfo info = new FileInfo(fileName);
        info.MoveTo(newFileName);
    }

    #endregion 下载流程

    private string GetSavedMediaFile(string strName)
    {
        string tempPath = FileUtils.GetOldVer1Path() + _saveFolder + strName;
        if (File.Exists(tempPath + ".ts"))
        {
            Debug.Log("GetSavedMediaFile" + tempPath);
            FileInfo info = new FileInfo(tempPath + ".ts");
            info.MoveTo(tempPath + ".mp4");
            return tempPath + ".mp4";
        }

        if (File.Exists(tempPath + ".mp4"))
        {
            return tempPath + ".mp4";
        }

        return Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, _saveFolder + _fileInfo.name + ".mp4");
    }

    //暂停所有的请求，参数表示是否清除未下载完成的数据
    public void AbortAllDownloadRequest(bool cleanFile = false)
    {
        // The queue is cleared first. Callbacks are detached before each Abort, so no Aborted
        // handler runs afterwards.
        _listM3U8Segments.Clear();
        // The enum comparison selects requests that have not reached Finished or a later state.
        if (_requestVideoUrl != null && _requestVideoUrl.State < HTTPRequestStates.Finished)
        {
            _requestVideoUrl.OnProgress = null;
            _requestVideoUrl.Callback = null;
            _requestVideoUrl.Abort();
        }
        if (_requestM3U8Content != null && _requestM3U8Content.State < HTTPRequestStates.Finished)
        {
            _requestM3U8Content.OnProgress = null;
            _requestM3U8Content.Callback = null;
            _requestM3U8Content.Abort();
        }
        if (_requestM3U8SegFile != null && _requestM3U8SegFile.State < HTTPRequestStates.Finished)
        {
            _requestM3U8SegFile.OnProgress = null;
            _requestM3U8SegFile.Callback = null;
            _requestM3U8SegFile.Abort();
        }

        if (cleanFile)
        {
            // Besides the playlist path and the partial output, the native side is told to cancel
            // the media download for this id.
            if (File.Exists(m3u8path))
            {
                File.Delete(m3u8path);
            }

            if (File.Exists(Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, _saveFolder + _fileInfo.name)))
            {
                File.Delete(Path.Combine(ResourceManager.Instance.USER_DATA_FOLD, _saveFolder + _fileInfo.name));
            }


            SolvodexJNI.CancelMediaDownload(_fileInfo.id);
            cleanFragmentFileAndRequest();
        }

    }

    public void cleanFragmentFileAndRequest()
    {
        // Called on completion, on abort and before error retries. It stops any pending segment
        // request and the speed timer, and deletes the temporary segment path.
        if (_requestM3U8SegFile != null && _requestM3U8SegFile.State < HTTPRequestStates.Finished)
        {
            _requestM3U8SegFile.OnProgress = null;
            _requestM3U8SegFile.Callback = null;
            _requestM3U8SegFile.Abort();
        }
        _requestM3U8SegFile = null;

        if (FileDownloadSpeed != null)
        {
            FileDownloadSpeed.Dispose();
            FileDownloadSpeed = null;
        }
        if (File.Exists(_mediaM3U8SegFile))
        {
            File.Delete(_mediaM3U8SegFile);
        }
    }
}
