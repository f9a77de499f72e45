// Stand-in engine internals (not an engine API): walking and changing the object hierarchy —
// depth-first traversal, reparenting (with the active-state refresh it causes), sibling lists and
// finding objects by name or "A/B/C" path.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stubs.Engine
{
    internal static class Hierarchy
    {
        /// <summary>The object and its descendants, depth-first; without includeInactive only the objects
        /// active in their own hierarchy (and their active descendants).</summary>
        internal static IEnumerable<GameObject> DepthFirst(GameObject root, bool includeInactive)
        {
            if (root == null || root._destroyed)
            {
                yield break;
            }
            if (!includeInactive && !root.ActiveInOwnHierarchy)
            {
                yield break;
            }
            var stack = new Stack<Transform>();
            stack.Push(root._transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (t._destroyed)
                {
                    continue;
                }
                yield return t._gameObject;
                for (int i = t._children.Count - 1; i >= 0; i--)
                {
                    var child = t._children[i];
                    if (includeInactive || child._gameObject._activeSelf)
                    {
                        stack.Push(child);
                    }
                }
            }
        }

        /// <summary>Every scene object (not prefab assets), roots in order, depth-first.</summary>
        internal static IEnumerable<GameObject> AllSceneObjects(bool includeInactive)
        {
            foreach (var root in Registry.Roots.ToArray())
            {
                if (root._destroyed || root._isTemplate)
                {
                    continue;
                }
                foreach (var go in DepthFirst(root, includeInactive))
                {
                    yield return go;
                }
            }
        }

        internal static int GetSiblingIndex(Transform t)
        {
            if (t._parent != null)
            {
                return t._parent._children.IndexOf(t);
            }
            var go = t._gameObject;
            int i = Registry.Roots.IndexOf(go);
            return i < 0 ? 0 : i;
        }

        internal static void SetSiblingIndex(Transform t, int index)
        {
            if (t._parent != null)
            {
                var list = t._parent._children;
                list.Remove(t);
                list.Insert(Math.Max(0, Math.Min(index, list.Count)), t);
                return;
            }
            var roots = Registry.Roots;
            if (roots.Remove(t._gameObject))
            {
                roots.Insert(Math.Max(0, Math.Min(index, roots.Count)), t._gameObject);
            }
        }

        internal static void SetParent(Transform child, Transform parent, bool worldPositionStays)
        {
            if (child == null || child._destroyed)
            {
                return;
            }
            if (parent != null && parent._destroyed)
            {
                parent = null;
            }
            if (parent != null && parent.IsChildOf(child))
            {
                Debug.LogError("Cannot parent a transform to itself or to one of its children.");
                return;
            }
            var go = child._gameObject;
            Vector3 worldPos = Vector3.zero;
            Quaternion worldRot = Quaternion.identity;
            Vector3 worldScale = Vector3.one;
            if (worldPositionStays)
            {
                worldPos = child.position;
                worldRot = child.rotation;
                worldScale = child.lossyScale;
            }
            Detach(child);
            child._parent = parent;
            if (parent != null)
            {
                parent._children.Add(child);
                if (go._isTemplate && !parent._gameObject._isTemplate)
                {
                    go._isTemplate = false;
                }
            }
            else if (!go._isTemplate)
            {
                Registry.Roots.Add(go);
            }
            if (worldPositionStays)
            {
                child.m_LocalPosition = parent == null ? worldPos : parent.InverseTransformPoint(worldPos);
                child.m_LocalRotation = parent == null ? worldRot : Quaternion.Inverse(parent.rotation) * worldRot;
                var ps = parent == null ? Vector3.one : parent.lossyScale;
                child.m_LocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            Lifecycle.RefreshActivation(go);
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        /// <summary>Takes the transform out of its parent's children (or the scene roots).</summary>
        internal static void Detach(Transform child)
        {
            if (child._parent != null)
            {
                child._parent._children.Remove(child);
                child._parent = null;
            }
            else
            {
                Registry.Roots.Remove(child._gameObject);
            }
        }

        internal static Transform FindChildPath(Transform from, string path)
        {
            if (path == null)
            {
                return null;
            }
            if (path.Length == 0)
            {
                return from;
            }
            var t = from;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                if (part == "..")
                {
                    t = t._parent;
                    if (t == null)
                    {
                        return null;
                    }
                    continue;
                }
                Transform next = null;
                foreach (var c in t._children)
                {
                    if (!c._destroyed && c._gameObject.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        /// <summary>GameObject.Find: the first active object with this name, or whose path ends with
        /// these names ("A/B"); a leading "/" anchors the path at the scene roots.</summary>
        internal static GameObject FindActive(string name)
        {
            var found = FindAll(name, false);
            return found.Count > 0 ? found[0] : null;
        }

        /// <summary>All scene objects matching a name or path (see FindActive), in hierarchy order.</summary>
        internal static List<GameObject> FindAll(string name, bool includeInactive)
        {
            var result = new List<GameObject>();
            if (string.IsNullOrEmpty(name))
            {
                return result;
            }
            bool anchored = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in AllSceneObjects(includeInactive))
            {
                if (go.name != parts[parts.Length - 1])
                {
                    continue;
                }
                var t = go._transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    t = t._parent;
                    if (t == null || t._gameObject.name != parts[i])
                    {
                        ok = false;
                        break;
                    }
                }
                if (ok && anchored && t._parent != null)
                {
                    ok = false;
                }
                if (ok)
                {
                    result.Add(go);
                }
            }
            return result;
        }

        /// <summary>The object's path from its root, names joined by "/".</summary>
        internal static string PathOf(GameObject go)
        {
            var parts = new List<string>();
            for (var t = go._transform; t != null; t = t._parent)
            {
                parts.Add(t._gameObject.name);
            }
            parts.Reverse();
            return string.Join("/", parts);
        }
    }
}
