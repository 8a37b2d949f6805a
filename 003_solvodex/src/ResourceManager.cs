/*
 * Loads strings and textures over HTTP through a throttled queue and keeps a disk-backed byte
 * cache. Start builds the ResourceCache, which reads the cache folder's files into memory on pool
 * threads before starting one writer thread. Start also runs coroutines that unload unused assets
 * every minute, run HTTP cache maintenance daily, and send at most one queued Request per tick.
 * LoadString first obtains a server timestamp, which is reused for two hours, and passes the URL
 * through a native GetEncryptUrl call before queuing; LoadTexture queues its URL directly. Each
 * Request retries after a fixed delay until its retry count runs out, then reports through
 * OnAbort, and OnDestroy stops the writer thread.
 */
using BestHTTP;
using BestHTTP.Caching;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;

public class ResourceManager : MonoBehaviour {

    /// <summary>
    /// In-memory map from key to bytes, mirrored to files named by the key inside _cachePath.
    /// Lookups are served from memory only, and file writes are done by one background thread in
    /// the order Add was called.
    /// </summary>
    private class ResourceCache
    {
        private class CacheItem
        {
            public byte[] data;
            /// <summary>
            /// The key doubles as the file name under the cache folder, both when files are loaded
            /// and when they are written.
            /// </summary>
            public string key;
            public byte[] md5;
        }

        /// <summary>
        /// Written from many thread-pool work items at once during LoadCache, which is why AddToMap
        /// takes a lock on it.
        /// </summary>
        private Dictionary<string, CacheItem> _cacheMap = new Dictionary<string, CacheItem>();
        /// <summary>
        /// Single writer thread started by the constructor and ended by Release.
        /// </summary>
        private Thread _worker;
        /// <summary>
        /// Handoff between Add callers and the writer thread, and also the monitor object for Wait
        /// and PulseAll. A null entry is the stop marker queued by Release.
        /// </summary>
        private Queue<CacheItem> _workerQueue = new Queue<CacheItem>();

        private string _cachePath = string.Empty;
        /// <summary>
        /// Passed as the size limit to HTTP cache maintenance in StartHTTPCacheMaintain.
        /// </summary>
        private ulong _maxHTTPCacheBytes = 104857600ul; // 100m

        /// <summary>
        /// Creates the folder if it is missing and loads the existing files synchronously. The
        /// writer starts only after the initial load has finished.
        /// </summary>
        internal ResourceCache(string path)
        {
            _cachePath = path;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            LoadCache(path);

            _worker = new Thread(WorkerThread);
            _worker.Start();
        }

        /// <summary>
        /// Deletes the folder recursively and recreates it empty. Only the files are removed;
        /// entries already in _cacheMap stay available to Find.
        /// </summary>
        internal void ClearCacheFiles()
        {
            Directory.Delete(_cachePath, true);
            Directory.CreateDirectory(_cachePath);
        }
        
        /// <summary>
        /// Reads the files on the thread pool, one work item per file, and blocks on one
        /// ManualResetEvent per file until every work item has signalled.
        /// </summary>
        private void LoadCache(string path)
        {
            var files = Directory.GetFiles(path);
            if (files == null || files.Length == 0)
                return;

            var ml = new ManualResetEvent[files.Length];
            for (int i = 0; i < files.Length; ++i)
            {
                ml[i] = new ManualResetEvent(false);
                var filePath = files[i];
                ThreadPool.QueueUserWorkItem((state) =>
                {
                    try
                    {
                        // Any exception skips this file after logging it. The finally block still
                        // sets the event, so WaitAll is released even when a read fails.
                        FileStream fs = File.Open(filePath, FileMode.Open);
                        var data = new byte[fs.Length];
                        fs.Read(data, 0, data.Length);
                        fs.Close();
                        // The bare file name without its folder becomes the cache key, matching
                        // how WorkerThread joins the key with _cachePath when it writes.
                        AddToMap(Path.GetFileName(filePath), data);
                    }
                    catch (System.Exception e)
                    {
                        Debug.Log("ResourceCache: exception: " + e.Message);
                    }
                    finally
                    {
                        (state as ManualResetEvent).Set();
                    }
                }, ml[i]);
            }
            // Blocks the caller, here Unity's Start on the main thread, until every work item has
            // set its event.
            WaitHandle.WaitAll(ml);
            // The events are closed only after the wait, since each work item signals through its
            // own event.
            for (int i = 0; i < ml.Length; ++i)
            {
                ml[i].Close();
                ml[i] = null;
            }

            Debug.Log("ResourceCache: All " + _cacheMap.Count + " cache files loaded.");
        }

        /// <summary>
        /// Inserts or replaces under the map lock, so a later Add with the same key overwrites the
        /// earlier bytes. Returns the new item so Add can queue it for writing.
        /// </summary>
        private CacheItem AddToMap(string key, byte[] data)
        {
            var item = new CacheItem();
            item.data = data;
            item.key = key;
            item.md5 = null;

            lock (_cacheMap)
            {
                if (_cacheMap.ContainsKey(key))
                {
                    _cacheMap[key] = item;
                }
                else
                {
                    _cacheMap.Add(key, item);
                }
            }

            return item;
        }

        /// <summary>
        /// Loops taking one item at a time under the queue lock, then writes outside the lock so
        /// Add callers are not held up by disk I/O. A null item ends the loop and the thread.
        /// </summary>
        private void WorkerThread()
        {
            while (true)
            {
                string filename = string.Empty;
                byte[] data = null;

                lock (_workerQueue)
                {
                    // Waits only when the queue is empty; the PulseAll in WriteItem wakes it
                    // again.
                    if (_workerQueue.Count == 0)
                        Monitor.Wait(_workerQueue);

                    CacheItem item = _workerQueue.Dequeue();
                    if (item == null)
                    {
                        Debug.Log("ResourceCache: quit");
                        break;
                    }
                    filename = item.key;
                    data = item.data;
                }

                // Null or empty data is not written to disk, although AddToMap has already stored
                // it in memory.
                if (data == null || data.Length == 0)
                {
                    Debug.Log("ResourceCache: invalid data");
                    continue;
                }

                try
                {
                    var newFile = Path.Combine(_cachePath, filename);
                    // WriteAllBytes replaces any existing file with the same key. Errors are
                    // logged and the loop moves on to the next item.
                    File.WriteAllBytes(newFile, data);
                }
                catch (System.Exception e)
                {
                    Debug.Log("ResourceCache: exception: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Enqueues and pulses under the same lock the worker waits on. The wakeup therefore cannot
        /// fall between the worker's Count check and its Wait.
        /// </summary>
        private void WriteItem(CacheItem item)
        {
            lock (_workerQueue)
            {
                _workerQueue.Enqueue(item);
                Monitor.PulseAll(_workerQueue);
            }
        }

        /// <summary>
        /// Memory is updated at once and the file is written later on the worker thread, so Find
        /// sees the data before it is on disk.
        /// </summary>
        internal void Add(string key, byte[] data)
        {
            var item = AddToMap(key, data);
            WriteItem(item); // Cache file to sdcard
        }

        /// <summary>
        /// Returns null for an unknown key. For a known key it returns the stored array itself
        /// rather than a copy.
        /// </summary>
        internal byte[] Find(string key)
        {
            if (!_cacheMap.ContainsKey(key))
            {
                return null;
            }
            var item = _cacheMap[key];
            return item.data;
        }

        /// <summary>
        /// The null stop marker is queued behind any pending writes, so those are written first.
        /// Join then blocks until the worker has exited.
        /// </summary>
        internal void Release()
        {
            WriteItem(null);
            _worker.Join();
        }

        /// <summary>
        /// Converts the byte count to megabytes for the log line. Example: 52428800 bytes divided
        /// by 1048576 logs as 50m.
        /// </summary>
        private void LogHTTPCacheInfo()
        {
            int num = HTTPCacheService.GetCacheEntityCount();
            UInt64 num2 = HTTPCacheService.GetCacheSize();
            float num3 = ((float)num2) / 1048576f;   // 1MB = 1024 * 1024 bytes
            Debug.Log("ResourceCache: HTTPCache: entry count : " + num + ",cache size: " + num3 + "m");
        }

        /// <summary>
        /// Starts the HTTP cache service's maintenance with a 14-day age limit and the size limit
        /// held in _maxHTTPCacheBytes.
        /// </summary>
        public void StartHTTPCacheMaintain()
        {
            Debug.Log("ResourceCache: HTTPCache start maintaining.");
            TimeSpan t = TimeSpan.FromSeconds(1209600/* 14d */);
            HTTPCacheService.BeginMaintainence(
                new HTTPCacheMaintananceParams(t, _maxHTTPCacheBytes));
        }
    }

    /// <summary>
    /// Base for one HTTP download. Send builds a fresh HTTPRequest for each attempt and dispatches
    /// the outcome to the virtual OnSucceeded, OnFailed or OnAbort hooks. Retry reschedules Send
    /// until _retryCount reaches zero.
    /// </summary>
    public class Request
    {
        private bool _canceled;
        private bool _completed;
        private HTTPRequest _httpReq = null;
        /// <summary>
        /// Number of retries left. OnRetry decrements it before each resend, and Cancel sets it to
        /// zero.
        /// </summary>
        private int _retryCount = 3;
        private string _url = string.Empty;

        internal Request(string url, int retryCount)
        {
            _url = url;
            _retryCount = retryCount;
        }

        public string Url
        {
            get { return _url; }
        }

        public bool Canceled
        {
            get { return _canceled; }
        }

        public bool Completed
        {
            get { return _completed; }
        }

        public int RetryCount
        {
            get { return _retryCount; }
        }

        /// <summary>
        /// Set by the subclasses to the raw response bytes on success.
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Used when the final URL is known only after the request object has been handed out, as
        /// on LoadString's timestamp path.
        /// </summary>
        internal void SetUrl(string url)
        {
            _url = url;
        }

        protected void SetAsCompleted()
        {
            _completed = true;
        }

        /// <summary>
        /// Has no effect after completion. Otherwise it aborts the in-flight HTTP request and
        /// zeroes the retries. Setting _canceled makes the Send callback return early, and the
        /// subclass OnAbort and OnComplete methods check it too.
        /// </summary>
        public virtual void Cancel()
        {
            if (Completed)
            {
                return;
            }

            if (_httpReq != null)
            {
                _httpReq.Abort();
            }

            _canceled = true;
            _retryCount = 0;
        }

        /// <summary>
        /// Called from the delayed retry action just before Send, so each resend uses up one retry.
        /// </summary>
        protected virtual void OnRetry()
        {
            --_retryCount;
        }

        /// <summary>
        /// Replaces the stored URL first, so the attempt and any later retries use the new address.
        /// </summary>
        internal void Send(string url)
        {
            _url = url;
            Send();
        }

        /// <summary>
        /// Logs only whether the response came from the cache and each Expires header value. It
        /// changes no state.
        /// </summary>
        void CheckExpiresInHeader(HTTPResponse response)
        {
            if (response != null)
            {
                Debug.Log("ResourceCache: checking response header, " + response.baseRequest.Uri.AbsoluteUri);
                Debug.Log("ResourceCache: === response from cache : " + response.IsFromCache);

                List<string> expires = response.GetHeaderValues("expires");
                Debug.Log("ResourceCache: === http response header " + (expires == null ? "no expires" : "has expires"));
                if (expires != null)
                {
                    for (int i = 0; i < expires.Count; ++i)
                    {
                        Debug.Log("ResourceCache: === http response header expires value: " + expires[i]);
                    }
                }

                Debug.Log("ResourceCache: response header checked.");
            }
        }

        /// <summary>
        /// An exception while building or sending the request, such as an invalid URI, is logged
        /// and swallowed. No hook then runs and no retry is scheduled.
        /// </summary>
        internal void Send()
        {
            try
            {
                _httpReq = new HTTPRequest(new System.Uri(Url),
                    (HTTPRequest request, HTTPResponse response) =>
                    {
                        // A canceled request ignores every outcome, including success, so none of
                        // the hooks fires.
                        if (Canceled)
                        {
                            Debug.Log("Request cancelled: " + Url);
                            return;
                        }
                        // Success requires both the Finished state and a success status from the
                        // server.
                        if (request.State == HTTPRequestStates.Finished && response.IsSuccess)
                        {
                            OnSucceeded(request, response);
                        }
                        else if (request.State == HTTPRequestStates.Aborted)
                        {
                            Debug.Log("HTTPRequest has been aborted by user.");
                            OnAbort(request, response);
                        }
                        else
                        {
                            // A server error calls OnFailed, then falls through to the state log
                            // and Retry. Errors, timeouts and other states go straight to Retry.
                            if (request.State == HTTPRequestStates.Finished && !response.IsSuccess)
                            {
                                Debug.LogWarning(string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                    response.StatusCode,
                                    response.Message,
                                    response.DataAsTexture2D));

                                OnFailed(request, response);
                            }

                            Debug.LogError(getHTTPRequestState(request));
                            Retry();
                        }
                    }).Send();
            }
            catch (System.Exception e)
            {
                Debug.LogWarning(string.Format("request failed! messaege: {0}, stack: {1}", e.Message, e.StackTrace));
            }
        }

        protected virtual void OnSucceeded(HTTPRequest request, HTTPResponse response)
        {
        }

        protected virtual void OnFailed(HTTPRequest request, HTTPResponse response)
        {
        }

        protected virtual void OnAbort(HTTPRequest request, HTTPResponse response)
        {
        }

        /// <summary>
        /// With retries left, it waits HTTPREQUEST_RETRY_WAITSECONDS through TimeManager,
        /// decrements the count and resends. Example: a retry count of 3 gives one first attempt
        /// plus three retries; after that RetryCount is 0 and OnAbort runs with a null response.
        /// </summary>
        protected void Retry()
        {
            if (RetryCount <= 0)
            {
                Debug.Log("HTTPRequest has tried 3 times. Abort.");
                OnAbort(_httpReq, null);
            }
            else
            {
                TimeManager.Instance.WaitForSeconds(HTTPREQUEST_RETRY_WAITSECONDS, () =>
                {
                    Debug.Log("HTTPRequest try one more time, still left " + RetryCount + " times");
                    OnRetry();
                    Send();
                });
            }
        }
    }

    /// <summary>
    /// Delivers the response body as text to a single callback.
    /// </summary>
    public class StringRequest : Request
    {
        private OnStringLoadedDelegate _onLoaded;

        internal StringRequest(string url, OnStringLoadedDelegate onload, int retryCount)
            : base(url, retryCount)
        {
            _onLoaded = onload;
        }

        private void OnComplete(string str)
        {
            if (Canceled)
            {
                return;
            }

            _onLoaded(str, HttpResponseCode.R_OK);
            SetAsCompleted();
        }

        protected override void OnSucceeded(HTTPRequest request, HTTPResponse response)
        {
            // The raw bytes are kept in Data alongside the decoded text that goes to the callback.
            Data = response.Data;
            OnComplete(response.DataAsText);
        }

        protected override void OnFailed(HTTPRequest request, HTTPResponse response)
        {
            //  handled in OnAbort, by invoke callback (with error code).
        }

        protected override void OnAbort(HTTPRequest request, HTTPResponse response)
        {
            if (Canceled)
            {
                return;
            }

            // Canceled requests have already returned above, so a count of 0 here means the
            // retries ran out, which reports R_RETRY_OUT. An abort that still had retries left
            // reports R_ABORT.
            var code = RetryCount == 0 ? HttpResponseCode.R_RETRY_OUT : HttpResponseCode.R_ABORT;
            _onLoaded(string.Empty, code);
        }
    }

    /// <summary>
    /// Decodes the response into a Texture2D and passes it to the callback. If the request was
    /// canceled in the meantime, the texture is destroyed instead.
    /// </summary>
    public class TextureRequest : Request
    {
        private OnTextureLoadedDelegate _onLoaded;

        internal TextureRequest(TextureManager mng, string url, OnTextureLoadedDelegate onload, int retryCount)
            : base(url, retryCount)
        {
            _onLoaded = onload;
        }

        private void OnComplete(Texture2D tex)
        {
            if (Canceled)
            {
                if (tex != null)
                {
                    // Frees the decoded texture, since no callback will receive it.
                    GameObject.Destroy(tex);
                }
                return;
            }
            _onLoaded(tex);
            SetAsCompleted();
        }

        protected override void OnSucceeded(HTTPRequest request, HTTPResponse response)
        {
            Data = response.Data;
            Texture2D tex = null;

            // The texture is decoded from the response bytes, and ownership of it passes to the
            // callback.
            tex = response.DataAsTexture2D;

            OnComplete(tex);
        }

        protected override void OnFailed(HTTPRequest request, HTTPResponse response)
        {
        }
    }

    /// <summary>
    /// Result codes passed to OnStringLoadedDelegate. R_NULL_URL and R_NET_WORK_ERR come from
    /// LoadString's precondition checks, and R_ABORT and R_RETRY_OUT come from
    /// StringRequest.OnAbort.
    /// </summary>
    public enum HttpResponseCode
    {
        R_OK,
        R_NULL_URL,
        R_NET_WORK_ERR,
        R_ABORT,
        R_RETRY_OUT,
        R_TIME_OUT,
        R_UNKNOWN
    }

    /// <summary>
    /// Delay in seconds between a failed attempt and its retry.
    /// </summary>
    public const float HTTPREQUEST_RETRY_WAITSECONDS = 10;
    /// <summary>
    /// Folder that ResourceCache scans at startup and writes cache files into. It is created if it
    /// is missing.
    /// </summary>
    public const string CACHE_PATH = "/sdcard/Android/data/com.zenbetia.AlmeVel/cache/HomePageCache/";

    public const string URL_TIMESTAMP = "m.api.zenbetia.example" + "/common/getTimestamp";
    public const string URL_GETCLASS = "m.api.zenbetia.example" + "/rom/getClass";
    public const string URL_GETLAUNCHER = "m.api.zenbetia.example" + "/rom/getLauncher";

    public const string URL_GET_APP_INFO = "m.api.zenbetia.example" + "/rom/getAppInfo?id=";
    public const string URL_QUERY_MACHINE_ID = "m.api.zenbetia.example" + "/launcher/addMachine?serialno=";

    public const string URL_QUERY_BOUND_USER = "m.api.zenbetia.example" + "/datasharing/isUserBind?userid=";
    public const string URL_UNBIND_USER = "m.api.zenbetia.example" + "/datasharing/delUserBind?userid=";

    public const string URL_GET_3DMOVIE_LIST = "m.api.zenbetia.example" + "/rom/getMovieList";
    public const string URL_GET_360MOVIE_LIST = "m.api.zenbetia.example" + "/rom/getAllMovieList";
    public const string URL_GET_APP_LIST = "m.api.zenbetia.example" + "/rom/getApplist";

    public const string URL_GET_CLOUD_APP = "m.api.zenbetia.example" + "/datasharing/getDatasharing?";

    public const string URL_GET_3DMOVIE_TOP = "m.api.zenbetia.example" + "/rom/getMovieTop";
    public const string URL_GET_360MOVIE_TOP = "m.api.zenbetia.example" + "/rom/getAllMovieTop";
    public const string URL_GET_APP_TOP = "m.api.zenbetia.example" + "/rom/getGameTop";
    public const string URL_GET_TOP_BGIMG = "m.api.zenbetia.example" + "/rom/getTopBgImage";

    public const string URL_GET_3DMOVIE_RECOMMEND = "m.api.zenbetia.example" + "/rom/getMovieRecommend";
    public const string URL_GET_360MOVIE_RECOMMEND = "m.api.zenbetia.example" + "/rom/getAllMovieRecommend";
    public const string URL_GET_APP_RECOMMEND = "m.api.zenbetia.example" + "/rom/getAppRecommend";

    public const string URL_GETPLAYURL = "m.api.zenbetia.example" + "/system/getMovieUrl";
    public const string URL_VIDEO_INFO = "m.api.zenbetia.example" + "/rom/getMovieInfo?id=";

    public const string URL_GET_APP_CERT = "m.api.zenbetia.example" + "/cert/getAppCert?";
    public const string URL_GET_APK_URI = "m.api.zenbetia.example" + "/system/getAppUrl?id=";
    public const string URL_APK_DOWNLOAD_STATISTIC = "m.api.zenbetia.example" + "/stat/download?id=";
    public const string URL_GET_IS_BOUGHT = "m.api.zenbetia.example" + "/order/isUserBuyApp?appid=";
    public const string URL_GET_ALIPAY = "m.api.zenbetia.example" + "/order/alipay?appid=";
    public const string URL_GET_ORDER_LIST = "m.api.zenbetia.example" + "/order/getOrderList?";
    public const string URL_DELETE_ORDER = "m.api.zenbetia.example" + "/order/delOrder?";

    public const string URL_GET_CMT_LIST = "m.api.zenbetia.example" + "/user/getCmtList?app";
    public const string URL_APP_DATA_SHARE = "m.api.zenbetia.example" + "/datasharing/addDatasharing?";

    public const string URL_GET_CINMEMA_RECOMMEND = "m.api.zenbetia.example" + "/rom/getPlayRecommend";

    /// <summary>
    /// These carry their own https scheme, unlike the fragments above and the two below.
    /// </summary>
    public const string URL_GET_AUTH_CODE = "https://passport.zenbetia.example" + "/api/user/getVerifyCode?";
    public const string URL_USER_LOGIN = "https://passport.zenbetia.example" + "/api/user/login?";
    public const string URL_USER_REGISTER = "https://passport.zenbetia.example" + "/api/user/register?";
    public const string URL_FIND_PASS_WORD = "https://passport.zenbetia.example" + "/api/user/findpassword?";
    public const string URL_RESET_PASS_WORD = "https://passport.zenbetia.example" + "/api/user/restpassword?";
    public const string URL_CHECK_AUTH_CODE = "https://passport.zenbetia.example" + "/api/user/checkSendCode?";

    public const string URL_LOGIN_SERVER = "passport.zenbetia.example" + "/api/user/login?";
    public const string URL_OUTLOGIN_SERVER = "passport.zenbetia.example" + "/api/user/outlogin?sessid=";

    public const string URL_GET_SEARCH_RESULT = "m.api.zenbetia.example" + "/rom/search?keyword=";
    public const string URL_ACTIVATION_CODE = "m.api.zenbetia.example" + "/order/coupon?";

    public const string URL_ACCOUNT_BlURAY_VIP = "m.api.zenbetia.example" + "/vip/getVipInfo?user_id=";

    /// <summary>
    /// Computed once on first read: the user's application-data folder plus two fixed subfolder
    /// names. The folder is not created here.
    /// </summary>
    public string USER_DATA_FOLD
    {
        get
        {
            if (string.IsNullOrEmpty(_userDataFold))
            {
                _userDataFold = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "SolvodexPlayer", "userdata");
            }

            return _userDataFold;
        }
    }
    
    public string USER_FILE_FOLD
    {
        get
        {
            if (string.IsNullOrEmpty(_userFileFold))
            {
                string strMyDocument = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures, System.Environment.SpecialFolderOption.DoNotVerify);
                string prefix = Path.Combine(Path.GetDirectoryName(strMyDocument), "Videos");
                _userFileFold = strMyDocument + "," + prefix;
            }
            return _userFileFold;
        }
    }
    
    /// <summary>
    /// An empty value means the matching property has not computed the path yet.
    /// </summary>
    private string _userDataFold = string.Empty;
    private string _userFileFold = string.Empty;
    private ResourceCache _cache;

    private TextureManager _texMng = new TextureManager();

    /// <summary>
    /// Filled by LoadString, LoadTexture and the timestamp callback, and drained one request per
    /// tick by ProcessRequestQueue.
    /// </summary>
    private Queue<Request> _requestQueue = new Queue<Request>();

    public delegate void OnStringLoadedDelegate(string str, HttpResponseCode ret);
    public delegate void OnTextureLoadedDelegate(Texture2D tex);

    public static ComRef<ResourceManager> _instance;
    /// <summary>
    /// Builds the ComRef on first access with a FindObjectOfType lookup and returns its Ref.
    /// </summary>
    public static ResourceManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ComRef<ResourceManager>(() =>
                {
                    return FindObjectOfType<ResourceManager>();
                });
            }
            return _instance.Ref;
        }
    }
    #region 获取服务器时间
    /// <summary>
    /// timestampServer is the last time received from the server and timestampLocal is the local
    /// time at the original call. A server time of zero means none has been fetched yet, and
    /// LoadString's arithmetic treats both values as seconds.
    /// </summary>
    private long timestampServer = 0;
    private long timestampLocal = 0;
    #endregion

    /// <summary>
    /// The cache is built first because CheckHTTPCache uses it on its first step. Its constructor
    /// blocks until all cache files are loaded.
    /// </summary>
    private void Start()
    {
        _cache = new ResourceCache(CACHE_PATH);

        StartCoroutine(GCLooper());
        StartCoroutine(ProcessRequestQueue());
        StartCoroutine(CheckHTTPCache());
    }

    /// <summary>
    /// Every 60 real-time seconds, unaffected by timeScale, asks Unity to unload assets that are no
    /// longer referenced.
    /// </summary>
    private IEnumerator GCLooper()
    {
        while (true)
        {
            yield return new WaitForSecondsRealtime(60);
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Runs maintenance at once on start and then every 86400 real-time seconds, which is 24 hours.
    /// </summary>
    private IEnumerator CheckHTTPCache()
    {
        while (true)
        {
            _cache.StartHTTPCacheMaintain();
            yield return new WaitForSecondsRealtime(24 * 60 * 60);
        }
    }

    /// <summary>
    /// Target send rate. With 10, ProcessRequestQueue waits 0.1 s between sends; the value is read
    /// once when that coroutine starts.
    /// </summary>
    private int RequestPerSeconds = 10;

    /// <summary>
    /// On each tick it skips canceled requests and sends the first live one, then waits timeToWait.
    /// At most RequestPerSeconds sends happen per second, and canceled requests cost no wait.
    /// </summary>
    private IEnumerator ProcessRequestQueue()
    { 
        // fixed the wrong value
        float rps = RequestPerSeconds <= 0 ? 1 : RequestPerSeconds;

        // how many seconds for the first request
        float timeToWait = 1.0f / rps;

        while (true)
        {
            while (_requestQueue.Count > 0)
            {
                var req = _requestQueue.Dequeue();
                if (req != null && req.Canceled)
                {
                    continue;
                }

                // The break ends this tick after exactly one send.
                req.Send();
                break;
            }

            yield return new WaitForSecondsRealtime(timeToWait);
        }
    }

    public void AddToCache(string key, byte[] data)
    {
        _cache.Add(key, data);
    }

    /// <summary>
    /// Returns null when the key has never been cached.
    /// </summary>
    public byte[] FindInCache(string key)
    {
        return _cache.Find(key);
    }

    /// <summary>
    /// Returns a new Texture2D on each call, or null when the key is missing. The caller owns the
    /// returned texture.
    /// </summary>
    public Texture2D FindInCacheAsTexture2D(string key)
    {
        byte[] bytes = FindInCache(key);

        if (bytes == null)
        {
            return null;
        }
        // LoadImage replaces the 1x1 placeholder size with the image's real dimensions.
        var tex = new Texture2D(1, 1);
        tex.LoadImage(bytes);

        return tex;
    }

    private void Update()
    {
    }

    /// <summary>
    /// Builds a log line for the listed terminal states. Any other state returns an empty string.
    /// </summary>
    public static string getHTTPRequestState(HTTPRequest req)
    {
        string ret = string.Empty;
        switch (req.State)
        {
        case HTTPRequestStates.Finished:
                ret = "Request: " + req.Uri + 
                    " State: " + HTTPRequestStates.Finished + 
                    " Info: Request Finished Successfully!";
                break;

            case HTTPRequestStates.Error:
                ret = "Request: " + req.Uri 
                    + "State: " + HTTPRequestStates.Error 
                    + " Info: Request Finished with Error! Message: " 
                    + (req.Exception != null ? req.Exception.Message + "\n" + req.Exception.StackTrace : "No Exception");
                break;

            case HTTPRequestStates.Aborted:
                ret = "Request: " + req.Uri 
                    + "State: " + HTTPRequestStates.Aborted
                    + " Info: Request Aborted!";
                break;

            case HTTPRequestStates.ConnectionTimedOut:
                ret = "Request: " + req.Uri 
                    + "State: " + HTTPRequestStates.ConnectionTimedOut 
                    + " Info: Connection Timed Out!";
                break;

            case HTTPRequestStates.TimedOut:
                ret = "Request: " + req.Uri
                    + "State: " + HTTPRequestStates.ConnectionTimedOut 
                    + " Info: Processing the request Timed Out!";
                break;
        }
        return ret;
    }
    /// <summary>
    /// True only for LAN or carrier-data reachability; NotReachable returns false.
    /// </summary>
    public static bool isInternetReachable()
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork
            || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Unix time taken from UtcNow, in whole seconds by default or in milliseconds when bflag is
    /// false. Convert.ToInt64 rounds to the nearest value, so 1.6 s elapsed gives 2.
    /// </summary>
    public static long getLocalTimeStamp(bool bflag = true)
    {
        TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        long ret;
        if (bflag)
            ret = Convert.ToInt64(ts.TotalSeconds);
        else
            ret = Convert.ToInt64(ts.TotalMilliseconds);
        return ret;
    }

    public StringRequest LoadString(string url, OnStringLoadedDelegate onLoad)
    {
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogError("Url is null!");
            onLoad(string.Empty, HttpResponseCode.R_NULL_URL);
            return null;
        }
        if (!isInternetReachable() && url.IndexOf("file://") == -1)
        {
            Debug.Log("Internet is not reachable!");
            onLoad(string.Empty, HttpResponseCode.R_NET_WORK_ERR);
            return null;
        }
        string timestamp = string.Empty;
        long currentLocalTime = getLocalTimeStamp(true);
        // Reuses the stored server time if one exists and was fetched less than 7200 s ago,
        // advancing it by the local time that has passed. Example: server 1000, fetched at local
        // 500, now local 800 gives timestamp 1300.
        if ((timestampServer != 0) && (currentLocalTime - timestampLocal < 7200)) 
        {
            timestamp = (timestampServer + currentLocalTime - timestampLocal).ToString();
            // The native call returns an unmanaged ANSI string. It is copied with PtrToStringAnsi
            // before ReleasePointerMemory frees it, so these two calls must stay in this order.
            IntPtr p = SolvodexJNI.GetEncryptUrl(url, timestamp, Application.version);
            string url_get = Marshal.PtrToStringAnsi(p);
            Debug.Log("Request encryptUrl " + url_get);
            SolvodexJNI.ReleasePointerMemory(p);

            var request = new StringRequest(url_get, onLoad, 3);
            _requestQueue.Enqueue(request);
            return request;
        }
        else
        {
            // The request is returned at once with an empty URL. The timestamp callback later sets
            // its URL and queues it, so a Cancel before then makes the queue loop skip it.
            var request = new StringRequest(string.Empty, onLoad, 3);
            try
            {
                new HTTPRequest(new System.Uri("http://" + SolvodexSysCfg.Instance().GetUrlPrefix() + URL_TIMESTAMP),
                    (HTTPRequest time_req, HTTPResponse time_resp) =>
                    {
                        if (time_req.State == HTTPRequestStates.Finished && time_resp.IsSuccess)
                        {
                            Debug.Log("Request timestamp from server successfully");
                            // The server time is stored with the local time of the original call,
                            // which starts the 7200 s reuse window.
                            timestamp = time_resp.DataAsText;
                            timestampServer = Convert.ToInt64(timestamp);
                            timestampLocal = currentLocalTime;
                        }
                        else
                        {
                            Debug.Log("Request timestamp failed! Use local timestamp instead");
                            // On failure local time is used for this request only and nothing is
                            // stored, so the next call fetches the timestamp again.
                            timestamp = getLocalTimeStamp(true).ToString();
                        }
                        IntPtr p = SolvodexJNI.GetEncryptUrl(url, timestamp, Application.version);
                        string url_get = Marshal.PtrToStringAnsi(p);
                        SolvodexJNI.ReleasePointerMemory(p);
                        Debug.Log("Request encryptUrl " + url_get);
                        request.SetUrl(url_get);

                        _requestQueue.Enqueue(request);
                    }).Send();
            }
            catch (Exception ex)
            {
                // If building or sending the timestamp request throws, null is returned and onLoad
                // is never called.
                Debug.LogWarning(string.Format("request failed! messaege: {0}, stack: {1}", ex.Message, ex.StackTrace));
                return null;
            }
            return request;
        }
    }

    /// <summary>
    /// Unlike LoadString, a failed precondition returns null without calling onLoad; a null onLoad
    /// also returns null. The URL is queued unchanged.
    /// </summary>
    public TextureRequest LoadTexture(string url, OnTextureLoadedDelegate onLoad, int retryCount = 3)
    {
        if (onLoad == null)
        {
            return null;
        }
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogError("Url is null!");
            return null;
        }
        if (!isInternetReachable() && url.IndexOf("file://") == -1)
        {
            Debug.Log("Internet is not reachable!");
            return null;
        }

        var request = new TextureRequest(_texMng, url, onLoad, retryCount);
        _requestQueue.Enqueue(request);
        return request;
    }

    void OnDestroy()
	{
        // Stops the cache writer after its pending file writes finish, blocking the main thread
        // until they do.
        _cache.Release();
    }
}
