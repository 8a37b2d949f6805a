// Part of the Unity engine stand-in: Time, Debug, Application, PlayerPrefs (kept in a file), Input (fed by the
// host), Screen, SystemInfo and Resources (art is not in the tree: textures are blank placeholders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }

        public static float time { get; private set; }

        public static float fixedDeltaTime
        {
            // Always 0.02 and read-only here, whereas in Unity 0.02 is only the default and the
            // fixed timestep can be set.
            get { return 0.02f; }
        }

        public static float realtimeSinceStartup
        {
            get { return PlayerLoop.realtimeSinceStartup; }
        }

        public static int frameCount
        {
            get { return PlayerLoop.frameCount; }
        }

        internal static void Advance(float delta)
        {
            deltaTime = delta;
            time += delta;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, Convert.ToString(message));
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, Convert.ToString(message));
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, Convert.ToString(message));
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args));
        }

        internal static void LogException(Exception e)
        {
            Write(LogType.Exception, e.ToString());
        }

        /// <summary>
        /// Draws nothing here, whereas in Unity the line is drawn in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        private static void Write(LogType type, string message)
        {
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.Out.WriteLine(prefix + message);
            Application.RaiseLog(message, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        private static string _dataPath;

        internal static void RaiseLog(string message, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                // The stack trace given to listeners is always empty here, whereas Unity can hand
                // them the stack trace of the log call. For exceptions the trace sits inside the
                // message instead, as LogException passes the exception's full text.
                handler(message, "", type);
            }
        }

        // UNITY_PERSISTENT_DATA_PATH points it elsewhere; the default is a folder under the user's home.
        public static string persistentDataPath
        {
            get
            {
                if (_dataPath == null)
                {
                    string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(path))
                    {
                        path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".solvodex");
                    }
                    Directory.CreateDirectory(path);
                    _dataPath = path;
                }
                return _dataPath;
            }
        }

        public static string version
        {
            // A fixed string here, whereas Unity returns the application version set in the
            // project's player settings.
            get { return "1.0.0"; }
        }

        public static string unityVersion
        {
            // A fixed string here, whereas Unity returns the engine's own version.
            get { return "stand-in"; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static int targetFrameRate { get; set; }

        public static NetworkReachability internetReachability
        {
            get
            {
                return NetworkInterface.GetIsNetworkAvailable()
                    ? NetworkReachability.ReachableViaLocalAreaNetwork
                    : NetworkReachability.NotReachable;
            }
        }

        public static void Quit()
        {
            PlayerLoop.quitRequested = true;
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> _values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return _values;
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            // Every set writes the whole dictionary to the file at once, whereas Unity holds
            // changes in memory and writes them to the platform's own store on PlayerPrefs.Save or
            // on quit.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        private static bool TryGet(string key, JsonValueKind kind, out JsonElement value)
        {
            return Values.TryGetValue(key, out value) && value.ValueKind == kind;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static int GetInt(string key)
        {
            JsonElement value;
            int result;
            return TryGet(key, JsonValueKind.Number, out value) && value.TryGetInt32(out result) ? result : 0;
        }

        public static float GetFloat(string key)
        {
            JsonElement value;
            return TryGet(key, JsonValueKind.Number, out value) ? value.GetSingle() : 0f;
        }

        public static string GetString(string key)
        {
            JsonElement value;
            return TryGet(key, JsonValueKind.String, out value) ? value.GetString() : "";
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }

        public Vector2 position { get; set; }
    }

    // Input as the host typed it: a key pressed by the host is down in the next frame and up in the one after.
    public static class Input
    {
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _releaseNext = new HashSet<KeyCode>();
        private static readonly List<Touch> _touches = new List<Touch>();
        private static readonly List<Touch> _nextTouches = new List<Touch>();

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return _up.Contains(key);
        }

        public static int touchCount
        {
            get { return _touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return _touches[index];
        }

        // Called by the host: the key goes down at the start of the next frame.
        public static void HostPressKey(KeyCode key)
        {
            _down.Add(key);
            _releaseNext.Add(key);
        }

        // Called by the host: a touch in the given phase, seen during the next frame.
        public static void HostTouch(TouchPhase phase, Vector2 position)
        {
            Touch touch = new Touch();
            touch.phase = phase;
            touch.position = position;
            _nextTouches.Add(touch);
        }

        internal static void BeginFrame()
        {
            _touches.Clear();
            _touches.AddRange(_nextTouches);
            _nextTouches.Clear();
        }

        internal static void EndFrame()
        {
            _up.Clear();
            _down.Clear();
            _up.UnionWith(_releaseNext);
            _releaseNext.Clear();
        }
    }

    public static class Screen
    {
        public static int width
        {
            // The screen size is fixed at 1920 by 1080 here, whereas Unity reports the size of the
            // actual window or display.
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }
    }

    public enum CopyTextureSupport
    {
        None = 0,
        Basic = 1
    }

    public static class SystemInfo
    {
        // Nothing is drawn here, so no copy or compute support is offered.
        public static CopyTextureSupport copyTextureSupport
        {
            get { return CopyTextureSupport.None; }
        }

        public static bool supportsComputeShaders
        {
            get { return false; }
        }
    }

    // Art is not in the tree: a texture path gives a blank placeholder texture, a font path a font of that name,
    // and a prefab gives what the host added for its path (the prefabs are built by the host), else null. A folder
    // loads the blank placeholder images kept under Resources/ beside the program.
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _hostAssets = new Dictionary<string, Object>();

        // The host's part: the asset the engine's resources hold at that path.
        public static void HostAdd(string path, Object asset)
        {
            _hostAssets[path] = asset;
        }

        public static Object Load(string path)
        {
            Object asset;
            if (path != null && _hostAssets.TryGetValue(path, out asset))
            {
                return asset;
            }
            if (string.IsNullOrEmpty(path) || path.StartsWith("prefab/"))
            {
                return null;
            }
            if (path.StartsWith("font/"))
            {
                Font font = new Font();
                font.name = Path.GetFileName(path);
                return font;
            }
            // Unity gives null for a path with no asset, but here every remaining path still gives
            // a blank 2 by 2 texture.
            Texture2D placeholder = new Texture2D(2, 2);
            placeholder.name = Path.GetFileName(path);
            return placeholder;
        }

        // The images in the folder, in order of name, as textures of their size.
        public static Object[] LoadAll(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            List<Object> assets = new List<Object>();
            if (Directory.Exists(folder))
            {
                string[] files = Directory.GetFiles(folder);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    Texture2D texture = new Texture2D(2, 2);
                    if (texture.LoadImage(File.ReadAllBytes(file)))
                    {
                        texture.name = Path.GetFileNameWithoutExtension(file);
                        assets.Add(texture);
                    }
                }
            }
            return assets.ToArray();
        }

        /// <summary>
        /// Frees nothing and returns nothing here, whereas Unity unloads assets that nothing
        /// references and returns an AsyncOperation to wait on.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }
    }
}
