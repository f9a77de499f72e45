// Stand-in engine internals (not an engine API): the live objects of the headless engine — scene
// roots in order, every component, behaviour and animator in creation order, live ScriptableObjects —
// and the FindObjectOfType(s) searches over them.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs.Engine
{
    internal static class Registry
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Animator> Animators = new List<Animator>();
        internal static readonly List<ScriptableObject> ScriptableObjects = new List<ScriptableObject>();
        private static bool _dirty;

        internal static void AddRoot(GameObject go)
        {
            Roots.Add(go);
        }

        internal static void AddComponent(Component c)
        {
            Components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Behaviours.Add(mb);
            }
            if (c is Animator animator)
            {
                Animators.Add(animator);
            }
        }

        internal static void AddScriptableObject(ScriptableObject so)
        {
            ScriptableObjects.Add(so);
        }

        /// <summary>Notes that destroyed entries wait to be dropped from the lists.</summary>
        internal static void MarkDirty()
        {
            _dirty = true;
        }

        internal static void Compact()
        {
            if (!_dirty)
            {
                return;
            }
            _dirty = false;
            Components.RemoveAll(c => c._destroyed);
            Behaviours.RemoveAll(c => c._destroyed);
            Animators.RemoveAll(c => c._destroyed);
            ScriptableObjects.RemoveAll(c => c._destroyed);
            Roots.RemoveAll(c => c._destroyed);
        }

        internal static void Clear()
        {
            Roots.Clear();
            Components.Clear();
            Behaviours.Clear();
            Animators.Clear();
            ScriptableObjects.Clear();
            _dirty = false;
        }

        /// <summary>In the scene (not part of a prefab asset) and not destroyed.</summary>
        internal static bool InScene(GameObject go)
        {
            if (go == null)
            {
                return false;
            }
            var t = go._transform;
            while (t._parent != null)
            {
                t = t._parent;
            }
            return !t._gameObject._isTemplate;
        }

        private static bool Matches(Component c, Type type, bool includeInactive)
        {
            if (c._destroyed || !type.IsInstanceOfType(c))
            {
                return false;
            }
            var go = c._gameObject;
            if (go == null || go._destroyed || !InScene(go))
            {
                return false;
            }
            return includeInactive || go.activeInHierarchy;
        }

        internal static Object FindObjectOfType(Type type, bool includeInactive)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                foreach (var so in ScriptableObjects.ToArray())
                {
                    if (!so._destroyed && type.IsInstanceOfType(so))
                    {
                        return so;
                    }
                }
                return null;
            }
            if (type == typeof(GameObject))
            {
                foreach (var go in Hierarchy.AllSceneObjects(includeInactive))
                {
                    return go;
                }
                return null;
            }
            foreach (var c in Components.ToArray())
            {
                if (Matches(c, type, includeInactive))
                {
                    return c;
                }
            }
            return null;
        }

        internal static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var list = new List<Object>();
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                foreach (var so in ScriptableObjects.ToArray())
                {
                    if (!so._destroyed && type.IsInstanceOfType(so))
                    {
                        list.Add(so);
                    }
                }
            }
            else if (type == typeof(GameObject))
            {
                list.AddRange(Hierarchy.AllSceneObjects(includeInactive));
            }
            else
            {
                foreach (var c in Components.ToArray())
                {
                    if (Matches(c, type, includeInactive))
                    {
                        list.Add(c);
                    }
                }
            }
            // The array's element type is the type asked for, as the engine makes it, so callers may cast it to T[].
            var result = (Object[])Array.CreateInstance(type, list.Count);
            list.CopyTo(result);
            return result;
        }

        internal static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var found = FindObjectsOfType(typeof(T), includeInactive);
            var result = new T[found.Length];
            for (int i = 0; i < found.Length; i++)
            {
                result[i] = (T)found[i];
            }
            return result;
        }
    }
}
