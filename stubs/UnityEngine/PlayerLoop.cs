// Part of the Unity engine stand-in: the player loop. It sends the messages the engine sends (Awake, OnEnable,
// Start, Update, LateUpdate, OnDisable, OnDestroy), steps coroutines and runs deferred Destroy. The host (the
// program's start, or a test) drives it one frame at a time and feeds it input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    internal static class Messages
    {
        private static readonly Dictionary<string, MethodInfo> _cache = new Dictionary<string, MethodInfo>();

        // Finds a message method by name as the engine does: public or private, declared on the type or a base.
        internal static MethodInfo Find(Type type, string name, object parameter, bool withParameter)
        {
            string key = type.AssemblyQualifiedName + ":" + name + ":" + withParameter;
            MethodInfo found;
            if (_cache.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == name && (count == 0 || (withParameter && count == 1)))
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            _cache[key] = found;
            return found;
        }

        internal static void Send(Component target, string name)
        {
            MethodInfo method = Find(target.GetType(), name, null, false);
            if (method != null)
            {
                Invoke(target, method, null);
            }
        }

        // An exception in one component is logged and the loop goes on.
        internal static void Invoke(Component target, MethodInfo method, object[] args)
        {
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }

    // The main thread's synchronization context, as the engine installs one: work posted to it from other threads
    // runs on the main loop in the next frame, once the components that are new have had their Start (the engine,
    // too, runs it only after Start).
    internal sealed class MainThreadContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> _queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

        /// <summary>
        /// Only Post is queued. Send is left to the base SynchronizationContext, which runs the
        /// callback at once on the calling thread. Unity's context instead hands a Send from
        /// another thread to the main thread and blocks until it has run.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            _queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
        }

        internal void RunPosted()
        {
            int count = _queue.Count;
            KeyValuePair<SendOrPostCallback, object> work;
            while (count-- > 0 && _queue.TryDequeue(out work))
            {
                try
                {
                    work.Key(work.Value);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public static class PlayerLoop
    {
        private static readonly MainThreadContext _context = new MainThreadContext();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> _pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static double _lastFrameTime;

        public static int frameCount { get; private set; }

        public static bool quitRequested { get; internal set; }

        // Runs one frame: Start, Update, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, then deferred Destroy.
        public static void RunFrame()
        {
            double now = _clock.Elapsed.TotalSeconds;
            Time.Advance(frameCount == 0 ? 0f : (float)(now - _lastFrameTime));
            _lastFrameTime = now;
            Input.BeginFrame();
            EnsureContext();
            List<Behaviour> behaviours = LiveBehaviours();
            foreach (Behaviour b in behaviours)
            {
                if (!b._started && IsLive(b))
                {
                    b._started = true;
                    Messages.Send(b, "Start");
                }
            }
            _context.RunPosted();
            // FixedUpdate is sent exactly once per frame here, after posted work and before
            // Update, with no fixed timestep. Unity may run it zero, one or several times in a
            // frame, depending on how much time has passed.
            SendToLive(behaviours, "FixedUpdate");
            SendToLive(behaviours, "Update");
            StepCoroutines(false);
            SendToLive(behaviours, "LateUpdate");
            UI.Graphic.RebuildDirty();
            GUI.hostLabels.Clear();
            // OnGUI is sent once per frame here. Unity calls it once per GUI event, so it is
            // usually called several times a frame, at least for layout and repaint.
            SendToLive(behaviours, "OnGUI");
            StepCoroutines(true);
            Input.EndFrame();
            RunPendingDestroy();
            frameCount++;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !quitRequested; i++)
            {
                RunFrame();
            }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)_clock.Elapsed.TotalSeconds; }
        }

        // Destroys every object in the scene and clears the loop's state (used between tests).
        public static void Reset()
        {
            foreach (GameObject root in GameObject._roots.ToArray())
            {
                root.DestroyNow();
            }
            _coroutines.Clear();
            _pendingDestroy.Clear();
            quitRequested = false;
        }

        private static bool IsLive(Behaviour b)
        {
            return !b._destroyed && b.enabled && b._awoken && b.gameObject.activeInHierarchy;
        }

        private static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> result = new List<Behaviour>();
            foreach (GameObject go in GameObject.AllInHierarchy())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go._components)
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && b._awoken)
                    {
                        result.Add(b);
                    }
                }
            }
            return result;
        }

        private static void SendToLive(List<Behaviour> behaviours, string message)
        {
            foreach (Behaviour b in behaviours)
            {
                if (IsLive(b) && b._started)
                {
                    Messages.Send(b, message);
                }
            }
        }

        internal static void StartCoroutine(Coroutine coroutine)
        {
            _coroutines.Add(coroutine);
            coroutine.Step(frameCount);
            if (coroutine._done)
            {
                _coroutines.Remove(coroutine);
            }
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c.ReadyAt(frameCount, endOfFrame))
                {
                    c.Step(frameCount);
                }
            }
            _coroutines.RemoveAll(c => c._done);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void RunPendingDestroy()
        {
            foreach (KeyValuePair<Object, float> entry in _pendingDestroy.ToArray())
            {
                if (entry.Value <= Time.time)
                {
                    _pendingDestroy.Remove(entry);
                    if (entry.Key)
                    {
                        entry.Key.DestroyNow();
                    }
                }
            }
        }

        // The object became active in the hierarchy: Awake (once) and OnEnable for each component below it.
        internal static void Activate(GameObject root)
        {
            foreach (GameObject go in root.SelfAndDescendants(false))
            {
                foreach (Component c in go._components.ToArray())
                {
                    if (go.activeInHierarchy)
                    {
                        AwakeAndEnable(c);
                    }
                }
            }
        }

        // The thread that runs the loop is the main thread.
        private static void EnsureContext()
        {
            if (SynchronizationContext.Current != _context)
            {
                SynchronizationContext.SetSynchronizationContext(_context);
            }
        }

        internal static void AwakeAndEnable(Component c)
        {
            EnsureContext();
            if (c._destroyed)
            {
                return;
            }
            if (!c._awoken)
            {
                c._awoken = true;
                Messages.Send(c, "Awake");
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.enabled && !b._destroyed && b.gameObject.activeInHierarchy)
            {
                SendEnable(b);
            }
        }

        internal static void SendEnable(Behaviour b)
        {
            if (!b._enableSent)
            {
                b._enableSent = true;
                Messages.Send(b, "OnEnable");
            }
        }

        internal static void SendDisable(Behaviour b)
        {
            if (b._enableSent)
            {
                b._enableSent = false;
                Messages.Send(b, "OnDisable");
            }
        }

        // The object left the hierarchy's active part: OnDisable, and its coroutines stop, as in the engine.
        internal static void Deactivate(GameObject root)
        {
            foreach (GameObject go in root.SelfAndDescendants(true))
            {
                foreach (Component c in go._components.ToArray())
                {
                    DisableAndStop(c);
                }
            }
        }

        private static void DisableAndStop(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                SendDisable(b);
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.StopAllCoroutines();
            }
        }

        internal static void SendParentChanged(GameObject root)
        {
            SendToAwoken(root, "OnTransformParentChanged");
        }

        internal static void SendDimensionsChanged(GameObject root)
        {
            SendToAwoken(root, "OnRectTransformDimensionsChange");
        }

        private static void SendToAwoken(GameObject root, string message)
        {
            foreach (GameObject go in root.SelfAndDescendants(false))
            {
                foreach (Component c in go._components.ToArray())
                {
                    if (c._awoken && !c._destroyed)
                    {
                        Messages.Send(c, message);
                    }
                }
            }
        }

        internal static void DestroyComponent(Component c)
        {
            if (c._destroyed)
            {
                return;
            }
            DisableAndStop(c);
            if (c._awoken)
            {
                Messages.Send(c, "OnDestroy");
            }
            c._destroyed = true;
            c.gameObject._components.Remove(c);
        }
    }
}
