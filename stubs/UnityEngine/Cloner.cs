// Part of the Unity engine stand-in: Instantiate copies an object and its children, and points the copied
// components' references to objects inside the original at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static GameObject Clone(GameObject source, Transform parent, bool worldPositionStays)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Value is Component && !(pair.Value is Transform))
                {
                    Remap(pair.Value, map);
                }
            }
            GameObject._roots.Add(copy);
            if (parent != null)
            {
                copy.transform.SetParent(parent, worldPositionStays);
            }
            if (copy.activeInHierarchy)
            {
                PlayerLoop.Activate(copy);
            }
            return copy;
        }

        // Builds the copy detached and inactive to the loop; Clone activates it once it is placed.
        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            Transform transform = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            GameObject copy = new GameObject(source.name, transform);
            copy.SetActiveSilently(source.activeSelf);
            transform.CopyLocal(source.transform);
            map[source] = copy;
            map[source.transform] = transform;
            foreach (Component c in source._components)
            {
                if (c is Transform || c._destroyed)
                {
                    continue;
                }
                Component clone = (Component)c.ShallowCopy();
                clone._gameObject = copy;
                clone._awoken = false;
                clone._started = false;
                clone._enableSent = false;
                MonoBehaviour mb = clone as MonoBehaviour;
                if (mb != null)
                {
                    mb._coroutines = new List<Coroutine>();
                }
                copy._components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform._children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.AttachTo(transform);
            }
            return copy;
        }

        private static void Remap(Object target, Dictionary<Object, Object> map)
        {
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(target);
                    Object obj = value as Object;
                    if (obj != null && map.ContainsKey(obj))
                    {
                        field.SetValue(target, map[obj]);
                    }
                    else if (value is Array && typeof(Object).IsAssignableFrom(value.GetType().GetElementType()))
                    {
                        Array array = (Array)((Array)value).Clone();
                        for (int i = 0; i < array.Length; i++)
                        {
                            Object item = array.GetValue(i) as Object;
                            if (item != null && map.ContainsKey(item))
                            {
                                array.SetValue(map[item], i);
                            }
                        }
                        field.SetValue(target, array);
                    }
                    else if (value is IList && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
                    {
                        IList list = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object item in (IList)value)
                        {
                            Object o = item as Object;
                            list.Add(o != null && map.ContainsKey(o) ? map[o] : item);
                        }
                        field.SetValue(target, list);
                    }
                }
            }
        }
    }
}
