/*
 * Downloads an app package to local storage over resumable streamed HTTP, and separately fetches a
 * certificate file, reporting progress through a callback. Construction asks ResourceManager for
 * the package URL. OnGetDownloadUrl then derives a local file name under the persistent data path
 * and starts a streamed request, whose fragments ProcessFragments appends to disk while advancing
 * the byte count in the AppFileInfo. One HTTP callback, OnAppPackageDownload, serves both the
 * package and certificate requests and tells them apart by comparing against the stored request
 * objects. Failed requests are retried a bounded number of times, and a package retry resumes from
 * the bytes already written by sending a Range header.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using ICSharpCode.SharpZipLib.Zip;
using BestHTTP;

public class AppDownloader {

    /// <summary>
    /// GetDownloadAppUrl reads _fileInfo.id, so the assignment has to come before the calls below.
    /// </summary>
    public AppDownloader(AppFileInfo info) {

        _fileInfo = info;

        DownloadAppCert(info);

        GetDownloadAppUrl();
    }

    /// <summary>
    /// Receives UPDATE_CONFIG after each written batch of fragments and DOWNLOAD_ALL_FINISHED once
    /// the streamed package completes; while it is null, progress is not reported.
    /// </summary>
    public AppDownloadCallback DownloadCallback {
        get {
            return _appDownloadCallback;
        }
        set {
            _appDownloadCallback = value;
        }
    }

    void DownloadAppCert(AppFileInfo info) {

        string strReq = "http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + "m.api.zenbetia.com/cert/getAppCert?" + "appid=" + info.id;

        // User id and serial number are appended only when they are set, so the query leaves those
        // parameters out otherwise.
        if (!string.IsNullOrEmpty(AccountManager.Instance._id)) {
            strReq += "&userid=" + AccountManager.Instance._id;
        }
        if (!string.IsNullOrEmpty(AccountManager.Instance._serialno)) {
            strReq += "&serialno=" + AccountManager.Instance._serialno;
        }

        strReq += "&package=" + info.apkName;

        if (_getCertFileReq != null) {
            _getCertFileReq.Cancel();
        }
    }

    /// <summary>
    /// Treats the response text as the certificate file URL; IndexOf &gt; 0 accepts ".crt" anywhere
    /// after the first character, and any other text is only logged.
    /// </summary>
    public void OnGetCertLoaded(string text) {

        if (!string.IsNullOrEmpty(text) && text.IndexOf(".crt") > 0) {

            _certFileUrl = text;

            if (!System.IO.Directory.Exists(app_cert_download_path)) {
                System.IO.Directory.CreateDirectory(app_cert_download_path);
            }

            DownloadCertFile();
        }
        else {
            Debug.Log("can't download cert file!");
        }
        
    }

    /// <summary>
    /// An empty response is ignored, leaving _appDownloadUrl unchanged and starting nothing.
    /// </summary>
    public void OnGetDownloadUrl(string text) {
        if (!string.IsNullOrEmpty(text)) {
            _appDownloadUrl = text;

            if (!System.IO.Directory.Exists(Path.Combine(Application.persistentDataPath, app_download_temp_path))) {
                System.IO.Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, app_download_temp_path));
            }

            Uri fileUri = new Uri(_appDownloadUrl);
            string pathUri = fileUri.AbsolutePath;
            int posSeperator = pathUri.LastIndexOf('/');
            int pathLen = pathUri.Length;
            string filename = pathUri.Substring(posSeperator + 1, pathLen - (posSeperator + 1));

            _fileInfo.localPath = Path.Combine(Application.persistentDataPath, app_download_temp_path + filename);

            // A downloadnum of 0 means no bytes were recorded, so a leftover file is removed
            // before appending starts; with a nonzero count the file is kept so the range request
            // can continue onto it.
            if (File.Exists(_fileInfo.localPath) && _fileInfo.downloadnum == 0) {
                File.Delete(_fileInfo.localPath);
            }

            Debug.LogFormat("Delete file [{0}], downloadnum:[{1}]", _fileInfo.localPath, _fileInfo.downloadnum);

            // A path ending in '/' yields an empty name, and the download is not started.
            if (string.IsNullOrEmpty(filename)) {
                return;
            }

            DownloadAppPkgFile();
        }
    }

    void GetDownloadAppUrl() {

        if (_getDownloadUrlReq != null) {
            _getDownloadUrlReq.Cancel();
        }
        // The second callback argument is ignored; only the response text reaches
        // OnGetDownloadUrl.
        _getDownloadUrlReq = ResourceManager.Instance.LoadString("http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + ResourceManager.URL_GET_APK_URI + _fileInfo.id, (text, ret) => OnGetDownloadUrl(text));
    }

    void OnAppPackageDownload(HTTPRequest req, HTTPResponse resp) {

        if (_requestAppFile != null && _requestAppFile.Equals(req)) {
            // The size comes with the first reply that carries the file, streamed in parts or whole at once.
            if ((req.State == HTTPRequestStates.Processing || req.State == HTTPRequestStates.Finished) && resp.StatusCode >= 200 && resp.StatusCode < 300) {
                // Content-length is adopted only when no total is known yet or when the recorded
                // count already exceeds it.
                if (_fileInfo.totalnum == 0 || _fileInfo.downloadnum > _fileInfo.totalnum) {
                    string totalsize = resp.GetFirstHeaderValue("content-length");
                    if (!string.IsNullOrEmpty(totalsize)) {
                        // int.Parse throws for a non-numeric header or for a size above
                        // int.MaxValue.
                        _fileInfo.totalnum = int.Parse(totalsize);
                    }
                }
            }
            switch (req.State) {
                // The request is currently processed. With streaming its very useful to track download.
                case HTTPRequestStates.Processing:
                    if (resp.StatusCode >= 200 && resp.StatusCode < 300) {
                        // Process the fragments
                        ProcessFragments(resp.GetStreamedFragments());
                    }
                    break;

                // The request finished without any problem.
                case HTTPRequestStates.Finished:
                    if (resp.IsSuccess) {
                        if (resp.StatusCode >= 200 && resp.StatusCode < 300) {
                            // Process the fragments
                            ProcessFragments(resp.GetStreamedFragments());

                            // The request is cleared before completion is reported, so any later
                            // callback for it no longer passes the Equals check above.
                            if (resp.IsStreamingFinished) {
                                Debug.Log(" Downloading apk done, " + req.CurrentUri);

                                _requestAppFile = null;

                                // Invoke callback after all is done.
                                if (_appDownloadCallback != null) {
                                    _appDownloadCallback(_fileInfo, AppDownloadAction.DOWNLOAD_ALL_FINISHED);
                                }
                            }
                        }
                    }
                    else {
                        string msg = string.Format("RequestAppFile DownloadSegfile finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                                    resp.StatusCode,
                                                    resp.Message,
                                                    resp.DataAsText);
                        Debug.Log(msg);

                        _requestAppFile = null;
                        // Post-decrement: starting from 4, the checks see 4, 3, 2 and 1, so a
                        // package gets at most four retries after the first request; each retry
                        // resumes from downloadnum.
                        if (_retryTimeAppFile-- > 0) {
                            DownloadAppPkgFile();
                        }
                    }
                    break;

                // The request aborted, initiated by the user.
                case HTTPRequestStates.Aborted:
                    // A user abort clears the request and is not retried.
                    _requestAppFile = null;
                    Debug.Log("RequestAppFile DownloadSegfile Aborted");
                    break;

                case HTTPRequestStates.Error:
                // Timeouts and every other unlisted state land here and use the same retry budget
                // as server errors.
                default:
                    Debug.Log("RequestAppFile failed or encounter an error.state:" + req.State);
                    Debug.LogError((req.Exception != null ? req.Exception.Message + "\n" + req.Exception.StackTrace : "No Exception"));
                    if (_retryTimeAppFile-- > 0) {
                        DownloadAppPkgFile();
                    }
                    break;
            }
        }
        else if (_requestAppCertFile != null && _requestAppCertFile.Equals(req)) {

            switch (req.State) {
                // The request finished without any problem.
                case HTTPRequestStates.Finished:
                    if (resp.IsSuccess) {

                        // The local name comes from the last path segment of the certificate URL,
                        // worked out the same way as the package name.
                        Uri fileUri = new Uri(_certFileUrl);
                        string pathUri = fileUri.AbsolutePath;
                        int posSeperator = pathUri.LastIndexOf('/');
                        int pathLen = pathUri.Length;
                        pathUri = pathUri.Substring(posSeperator + 1, pathLen - (posSeperator + 1));
                        string localPath = Path.Combine(app_cert_download_path, pathUri);
                        if (File.Exists(localPath)) {
                            File.Delete(localPath);
                        }

                        // Any previous copy was deleted above, so the file holds only this
                        // response body.
                        FileStream fs = File.Open(localPath, FileMode.Create);
                        BinaryWriter bw = new BinaryWriter(fs);
                        bw.Write(resp.Data);
                        fs.Close();
                    }
                    else {
                        Debug.LogWarning(string.Format("RequestCertFile finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                            resp.StatusCode,
                            resp.Message,
                            resp.DataAsText));

                        DownloadCertFile();
                    }
                    break;

                // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                case HTTPRequestStates.Error:
                    Debug.LogError("RequestCertFile Finished with Error! " + (req.Exception != null ? req.Exception.Message + "\n" + req.Exception.StackTrace : "No Exception"));

                    DownloadCertFile();
                    break;

                // The request aborted, initiated by the user.
                case HTTPRequestStates.Aborted:
                    // An abort is the only certificate failure that is not retried.
                    Debug.LogWarning("RequestCertFile Aborted!");
                    break;

                // Connecting to the server is timed out.
                case HTTPRequestStates.ConnectionTimedOut:
                    Debug.LogError("RequestCertFile Connection Timed Out!");

                    DownloadCertFile();
                    break;

                // The request didn't finished in the given time.
                case HTTPRequestStates.TimedOut:
                    Debug.LogError("RequestCertFile Processing the request Timed Out!");

                    DownloadCertFile();
                    break;
            }
        }
    }

    const string app_cert_download_path = "g:\\";

    AppFileInfo _fileInfo;

    const string app_download_temp_path = "temp/";

    HTTPRequest _requestAppFile;
    HTTPRequest _requestAppCertFile;

    ResourceManager.StringRequest _getCertFileReq;
    ResourceManager.StringRequest _getDownloadUrlReq;

    AppDownloadCallback _appDownloadCallback;

    private string _certFileUrl = string.Empty;

    /// <summary>
    /// Static, so one lock object is shared by every AppDownloader instance.
    /// </summary>
    private static object _lockSec = new object();

    /// <summary>
    /// The measuring window in seconds that SpeedTimer divides the byte count by.
    /// </summary>
    private const int SPD_INTERVAL_SEC = 4;

    /// <summary>
    /// Bytes received since the last SpeedTimer run; ProcessFragments adds to it and SpeedTimer
    /// resets it.
    /// </summary>
    private int _downloadDataLength = 0;

    private string _downloadSpeed = "0 KB/s";

    /// <summary>
    /// Without connectivity or a known URL it returns without using up a retry.
    /// </summary>
    void DownloadCertFile() {

        if (!ResourceManager.isInternetReachable()) {
            return;
        }

        if (!string.IsNullOrEmpty(_certFileUrl)) {
            // This counter is also decremented by the first attempt, so the certificate is
            // requested at most four times in all.
            if (_retryTimeCertFile-- > 0) {

                Debug.Log("cert file:" + _certFileUrl);

                this._requestAppCertFile = new HTTPRequest(new Uri(_certFileUrl), OnAppPackageDownload);
                this._requestAppCertFile.Send();
            }
        }
    }

    int _retryTimeCertFile = 4;

    int _retryTimeAppFile = 4;

    string _appDownloadUrl = string.Empty;

    /// <summary>
    /// 524,288 bytes per streamed fragment handed to ProcessFragments.
    /// </summary>
    int fragmentSize = 512 * 1024;

    void DownloadAppPkgFile() {
        if (!ResourceManager.isInternetReachable()) {
            return;
        }

        if (!string.IsNullOrEmpty(_appDownloadUrl)) {
            this._requestAppFile = new HTTPRequest(new Uri(_appDownloadUrl), OnAppPackageDownload);

            // A nonzero downloadnum asks the server to start at that byte offset, matching what is
            // already on disk.
            if (_fileInfo.downloadnum > 0) {
                this._requestAppFile.SetRangeHeader(_fileInfo.downloadnum);
            }

            this._requestAppFile.UseStreaming = true;
            this._requestAppFile.StreamFragmentSize = fragmentSize;
            this._requestAppFile.Send();

            SendAppDownloadStatistic();
        }
    }

    void SendAppDownloadStatistic() {
        if (!ResourceManager.isInternetReachable()) {
            return;
        }
    }

    void OnDownloadStatistic(string text) {

    }

    /// <summary>
    /// A null or empty list writes nothing and fires no callback.
    /// </summary>
    void ProcessFragments(List<byte[]> fragments) {

        if (fragments != null && fragments.Count > 0) {
            // FileMode.Append creates the file when it is missing and otherwise writes after the
            // bytes kept for resuming.
            FileStream fs = File.Open(_fileInfo.localPath, FileMode.Append);

            for (int i = 0; i < fragments.Count; i++) {
                fs.Write(fragments[i], 0, fragments[i].Length);

                // downloadnum grows by exactly the bytes written, which keeps the Range offset in
                // step with the file length.
                _fileInfo.downloadnum += fragments[i].Length;

                lock (_lockSec) {
                    _downloadDataLength += fragments[i].Length;
                }
            }

            fs.Close();

            // Fired once per batch, not once per fragment.
            if (_appDownloadCallback != null) {
                _appDownloadCallback(_fileInfo, AppDownloadAction.UPDATE_CONFIG);
            }
        }
    }

    public string GetId() {
        return _fileInfo.id;
    }

    /// <summary>
    /// The result is truncated and capped at 100: 3,000,000 of 4,000,000 bytes gives 75, 3,999,999
    /// gives 99, and an unknown total of 0 gives 0.
    /// </summary>
    public int GetDownloadPercent() {
        if (_fileInfo.totalnum > 0) {
            float percent = (float)_fileInfo.downloadnum / (float)_fileInfo.totalnum;
            if (percent > 1f) {
                percent = 1f;
            }
            return (int)(percent * 100f);
        }
        return 0;
    }

    /// <summary>
    /// Cancels every outstanding request and drops its reference; the partial file is kept for
    /// resuming unless bForceDelete is true.
    /// </summary>
    public void Abort(bool bForceDelete = false) {

        if (_getCertFileReq != null) {
            _getCertFileReq.Cancel();
            _getCertFileReq = null;
        }

        if (_getDownloadUrlReq != null) {
            _getDownloadUrlReq.Cancel();
            _getDownloadUrlReq = null;
        }

        if (_requestAppCertFile != null) {
            _requestAppCertFile.Abort();
            _requestAppCertFile = null;
        }

        if (_requestAppFile != null) {
            _requestAppFile.Abort();
            _requestAppFile = null;
        }

        if (bForceDelete && File.Exists(_fileInfo.localPath)) {
            File.Delete(_fileInfo.localPath);
        }
    }

    /// <summary>
    /// Rates use decimal units: 6,000,000 bytes in the window is 1,500,000 B/s and shows "1.5
    /// MB/s", while 200,000 bytes is 50,000 B/s and shows "50.0 KB/s".
    /// </summary>
    private void SpeedTimer(System.Object state) {

        float speed = _downloadDataLength / (float)SPD_INTERVAL_SEC;

        if (speed > 1000 * 1000) {
            _downloadSpeed = string.Format("{0:F1} MB/s", speed / (1000 * 1000));
        }
        else {
            _downloadSpeed = string.Format("{0:F1} KB/s", speed / (1000));
        }

        // The count restarts at zero, so each call measures only the bytes that arrived since the
        // previous call.
        lock (_lockSec) {
            _downloadDataLength = 0;
        }
    }

    /// <summary>
    /// Returns the last text built by SpeedTimer, "0 KB/s" until it first runs.
    /// </summary>
    public string GetSpeed() {
        return _downloadSpeed;
    }
}
