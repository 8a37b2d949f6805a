// Part of the Unity engine stand-in: scenes. Engine scenes are not in the tree: the host hands a builder for a
// scene's name, which builds the scene's roots inactive, as a scene file would hold them. Loading wakes them together
// (Awake, OnEnable), then raises sceneLoaded; Start runs in the next frame. A scene with no builder loads empty.
// Unloading destroys the scene's roots, then raises sceneUnloaded.
using System;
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
        private static readonly Dictionary<string, Func<GameObject[]>> _builders = new Dictionary<string, Func<GameObject[]>>();
        private static readonly Dictionary<string, GameObject[]> _loaded = new Dictionary<string, GameObject[]>();

        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event Events.UnityAction<Scene> sceneUnloaded;

        // The scene the host started with.
        public static Scene GetActiveScene()
        {
            return new Scene("Main");
        }

        // The host's part: how the scene of this name is built.
        public static void HostSetBuilder(string sceneName, Func<GameObject[]> builder)
        {
            _builders[sceneName] = builder;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation operation = new AsyncOperation();
            Func<GameObject[]> builder;
            GameObject[] roots = _builders.TryGetValue(sceneName, out builder) ? builder() : new GameObject[0];
            _loaded[sceneName] = roots;
            foreach (GameObject root in roots)
            {
                root.SetActive(true);
            }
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
            GameObject[] roots;
            if (_loaded.TryGetValue(sceneName, out roots))
            {
                _loaded.Remove(sceneName);
                // The scene's objects are disabled, then destroyed.
                foreach (GameObject root in roots)
                {
                    root.SetActive(false);
                }
                foreach (GameObject root in roots)
                {
                    root.DestroyNow();
                }
            }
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
