// Part of the Unity engine stand-in: GameObject with its components, active state and lookups by name and path.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> _roots = new List<GameObject>();
        internal readonly List<Component> _components = new List<Component>();
        private Transform _transform;
        private bool _activeSelf = true;
        private bool _dying;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            _roots.Add(this);
        }

        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            Attach(transform);
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (_dying || !_activeSelf)
                {
                    return false;
                }
                Transform parent = _transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object ignores this call here. In Unity, using a destroyed object throws
            // MissingReferenceException.
            if (_activeSelf == value || _destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            bool isActive = activeInHierarchy;
            if (!wasActive && isActive)
            {
                PlayerLoop.Activate(this);
            }
            else if (wasActive && !isActive)
            {
                PlayerLoop.Deactivate(this);
            }
        }

        internal void SetActiveSilently(bool value)
        {
            _activeSelf = value;
        }

        private void Attach(Transform transform)
        {
            transform._gameObject = this;
            _transform = transform;
            _components.Insert(0, transform);
        }

        internal void ReplaceTransform(Transform replacement)
        {
            Transform old = _transform;
            replacement.CopyFrom(old);
            _components.Remove(old);
            old._destroyed = true;
            Attach(replacement);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new Type[] { require.m_Type0, require.m_Type1 })
                {
                    if (needed != null && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            if (componentType == typeof(Transform))
            {
                return _transform;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(_transform))
                {
                    return _transform;
                }
                ReplaceTransform((Transform)Activator.CreateInstance(componentType, true));
                return _transform;
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component._gameObject = this;
            _components.Add(component);
            if (activeInHierarchy)
            {
                PlayerLoop.AwakeAndEnable(component);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c) && !c._destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            Collect(result);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in SelfAndDescendants(includeInactive))
            {
                Component c = go.GetComponent(typeof(T));
                if (c != null)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            foreach (GameObject go in SelfAndDescendants(includeInactive))
            {
                go.Collect(result);
            }
            return result.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public Component GetComponentInParent(Type type)
        {
            // Inactive objects in the parent chain are searched here too. Unity's
            // GetComponentInParent without includeInactive passes over them.
            for (Transform t = _transform; t != null; t = t.parent)
            {
                Component c = t.gameObject.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        private void Collect<T>(List<T> result)
        {
            foreach (Component c in _components)
            {
                if (c is T && !c._destroyed)
                {
                    result.Add((T)(object)c);
                }
            }
        }

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (_destroyed || (!includeInactive && !activeInHierarchy))
            {
                yield break;
            }
            yield return this;
            foreach (Transform child in _transform._children.ToArray())
            {
                foreach (GameObject go in child.gameObject.SelfAndDescendants(includeInactive))
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<GameObject> AllInHierarchy()
        {
            foreach (GameObject root in _roots.ToArray())
            {
                foreach (GameObject go in root.SelfAndDescendants(true))
                {
                    yield return go;
                }
            }
        }

        public static GameObject Find(string name)
        {
            bool rootOnly = name.StartsWith("/");
            string path = rootOnly ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            IEnumerable<GameObject> candidates = rootOnly ? _roots.ToArray() : AllInHierarchy();
            foreach (GameObject go in candidates)
            {
                if (go.name != first || !go.activeInHierarchy)
                {
                    continue;
                }
                Transform found = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }
            return null;
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options, false);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            BroadcastMessage(methodName, parameter, options, true);
        }

        private void BroadcastMessage(string methodName, object parameter, SendMessageOptions options, bool withParameter)
        {
            bool received = false;
            foreach (GameObject go in SelfAndDescendants(false))
            {
                received |= go.SendMessage(methodName, parameter, withParameter);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        internal bool SendMessage(string methodName, object parameter, bool withParameter)
        {
            bool received = false;
            foreach (Component c in _components.ToArray())
            {
                MethodInfo method = Messages.Find(c.GetType(), methodName, withParameter ? parameter : null, withParameter);
                // Disabled behaviours get no message here. In Unity, SendMessage and
                // BroadcastMessage also reach disabled scripts on active objects.
                if (method != null && (!(c is Behaviour) || ((Behaviour)c).enabled))
                {
                    received = true;
                    Messages.Invoke(c, method, method.GetParameters().Length == 0 ? null : new object[] { parameter });
                }
            }
            return received;
        }

        internal override void DestroyNow()
        {
            if (_destroyed || _dying)
            {
                return;
            }
            if (activeInHierarchy)
            {
                PlayerLoop.Deactivate(this);
            }
            _dying = true;
            // The object's components go before its children's, as in the engine.
            foreach (Component c in _components.ToArray())
            {
                PlayerLoop.DestroyComponent(c);
            }
            foreach (Transform child in _transform._children.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            _transform.Detach();
            _roots.Remove(this);
            _destroyed = true;
        }
    }
}
