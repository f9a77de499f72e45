// Stand-in engine internals (not an engine API): Object.Instantiate. A GameObject (or a component's
// object) is copied with its whole hierarchy: names, active flags, tags, layers, transforms, and every
// component with its serialized fields deep-copied; references to objects and components inside the
// copied hierarchy point to the copies, others stay. The copy is placed (parent, position), then the
// active parts get Awake / OnEnable. ScriptableObjects and assets are copied field by field.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs.Engine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            switch (original)
            {
                case GameObject go:
                    return CloneHierarchy(go, parent, worldPositionStays, position, rotation, out _);
                case Component c:
                    CloneHierarchy(c._gameObject, parent, worldPositionStays, position, rotation, out var map);
                    return map.TryGetValue(c, out var mapped) ? mapped : null;
                case ScriptableObject so:
                    var copy = Lifecycle.CreateScriptableObject(so.GetType(), dst => FieldSerializer.CopyFields(so, dst, o => o));
                    if (copy != null)
                    {
                        copy.name = so.name + "(Clone)";
                    }
                    return copy;
                default:
                    var asset = (Object)FieldSerializer.NewInstance(original.GetType());
                    FieldSerializer.CopyFields(original, asset, o => o);
                    asset.name = original.name + "(Clone)";
                    return asset;
            }
        }

        private static GameObject CloneHierarchy(GameObject src, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CloneObject(src, null, map, pairs);
            root.name = src.name + "(Clone)";
            var m = map;
            Func<Object, Object> remap = o => m.TryGetValue(o, out var c) ? c : o;
            foreach (var pair in pairs)
            {
                FieldSerializer.CopyFields(pair.Key, pair.Value, remap);
                if (pair.Key is Behaviour b)
                {
                    ((Behaviour)pair.Value).m_Enabled = b.m_Enabled;
                }
                FieldSerializer.ApplyDefaults(pair.Value);
            }

            // place the copy: world values of the original, or local values under the new parent
            var t = root._transform;
            var st = src._transform;
            if (parent != null && !parent._destroyed)
            {
                t._parent = parent;
                parent._children.Add(t);
                root._isTemplate = false;
                if (position.HasValue)
                {
                    t.position = position.Value;
                    t.rotation = rotation ?? Quaternion.identity;
                }
                else if (worldPositionStays)
                {
                    t.position = st.position;
                    t.rotation = st.rotation;
                }
            }
            else
            {
                root._isTemplate = false;
                Registry.AddRoot(root);
                if (position.HasValue)
                {
                    t.m_LocalPosition = position.Value;
                    t.m_LocalRotation = rotation ?? Quaternion.identity;
                }
                else
                {
                    t.m_LocalPosition = st.position;
                    t.m_LocalRotation = st.rotation;
                }
            }
            Lifecycle.RefreshActivation(root);
            return root;
        }

        private static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name, true);
            go._activeSelf = src._activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            go.isStatic = src.isStatic;
            if (src._transform is RectTransform)
            {
                Lifecycle.UseRectTransform(go);
            }
            FieldSerializer.CopyFields(src._transform, go._transform, o => o);
            map[src] = go;
            map[src._transform] = go._transform;
            if (parent != null)
            {
                go._isTemplate = false;
                go._transform._parent = parent;
                parent._children.Add(go._transform);
            }
            foreach (var c in src._components)
            {
                if (c is Transform || c._destroyed)
                {
                    continue;
                }
                var copy = Lifecycle.Create(c.GetType());
                copy._gameObject = go;
                go._components.Add(copy);
                Registry.AddComponent(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var child in src._transform._children.ToArray())
            {
                if (!child._destroyed)
                {
                    CloneObject(child._gameObject, go._transform, map, pairs);
                }
            }
            return go;
        }
    }
}
