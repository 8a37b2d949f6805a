// Part of the Unity engine stand-in: scenes. Engine scenes are not in the tree, so loading one completes with
// an empty scene of that name and raises sceneLoaded; unloading raises sceneUnloaded.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        internal override bool KeepWaiting
        {
            get { return !isDone; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        private readonly string _name;

        internal Scene(string name)
        {
            _name = name;
        }

        public string name
        {
            get { return _name; }
        }
    }

    public static class SceneManager
    {
        private static readonly List<string> _loaded = new List<string>();

        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event Events.UnityAction<Scene> sceneUnloaded;

        // The scene the host started with.
        public static Scene GetActiveScene()
        {
            return new Scene("Main");
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation operation = new AsyncOperation();
            _loaded.Add(sceneName);
            operation.isDone = true;
            Events.UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler != null)
            {
                handler(new Scene(sceneName), mode);
            }
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            AsyncOperation operation = new AsyncOperation();
            _loaded.Remove(sceneName);
            operation.isDone = true;
            Events.UnityAction<Scene> handler = sceneUnloaded;
            if (handler != null)
            {
                handler(new Scene(sceneName));
            }
            return operation;
        }
    }
}
