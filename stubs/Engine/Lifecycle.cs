// Stand-in engine internals (not an engine API): the script lifecycle as the engine orders it —
// Awake and OnEnable when a component becomes active (added to an active object, its object activated,
// enabled set), Start before the first Update, OnDisable when it stops being active, OnDestroy when
// destroyed — plus adding components (required ones and placeholders first) and destroying objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs.Engine
{
    internal static class Lifecycle
    {
        private static readonly List<MonoBehaviour> _pendingStart = new List<MonoBehaviour>();
        private static readonly List<Object> _pendingDestroy = new List<Object>();

        internal static void Clear()
        {
            _pendingStart.Clear();
            _pendingDestroy.Clear();
        }

        // ---- adding components ----

        internal static Component AddComponent(GameObject go, Type type, bool fillPlaceholders)
        {
            return AddComponent(go, type, fillPlaceholders ? 0 : -1);
        }

        /// <summary>Adds a component; depth is the placeholder depth of this component (-1: no placeholders).</summary>
        internal static Component AddComponent(GameObject go, Type type, int depth)
        {
            if (go == null || go._destroyed)
            {
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent asking for invalid type");
                return null;
            }
            if (type == typeof(Transform))
            {
                return go._transform;
            }
            if (type == typeof(RectTransform))
            {
                return UseRectTransform(go);
            }
            if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
            {
                Debug.LogError("Cannot add component of type '" + type.Name + "': it is abstract.");
                return null;
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
            {
                Debug.LogError("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (required != null && required != type && go.GetComponent(required) == null)
                    {
                        AddComponent(go, required, depth);
                    }
                }
            }
            var c = Create(type);
            c._gameObject = go;
            go._components.Add(c);
            Registry.AddComponent(c);
            if (c is RequiresRect)
            {
                UseRectTransform(go);
            }
            FieldSerializer.ApplyDefaults(c);
            if (depth >= 0)
            {
                Placeholders.Fill(c, depth);
            }
            if (go._lastActive && go.activeInHierarchy)
            {
                Activate(c);
            }
            return c;
        }

        internal static Component Create(Type type)
        {
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }

        /// <summary>Gives the object a RectTransform in place of its Transform (same hierarchy and values).</summary>
        internal static RectTransform UseRectTransform(GameObject go)
        {
            if (go._transform is RectTransform rect)
            {
                return rect;
            }
            var old = go._transform;
            rect = new RectTransform();
            rect._gameObject = go;
            rect._parent = old._parent;
            rect.m_LocalPosition = old.m_LocalPosition;
            rect.m_LocalRotation = old.m_LocalRotation;
            rect.m_LocalScale = old.m_LocalScale;
            rect._children.AddRange(old._children);
            foreach (var child in rect._children)
            {
                child._parent = rect;
            }
            if (old._parent != null)
            {
                var siblings = old._parent._children;
                siblings[siblings.IndexOf(old)] = rect;
            }
            old._children.Clear();
            old._parent = null;
            old._destroyed = true;
            go._components[go._components.IndexOf(old)] = rect;
            go._transform = rect;
            Registry.AddComponent(rect);
            Registry.MarkDirty();
            return rect;
        }

        // ---- activation ----

        /// <summary>Brings the object's subtree in line with its active state: Awake/OnEnable for parts
        /// that became active, OnDisable for parts that stopped being active.</summary>
        internal static void RefreshActivation(GameObject go)
        {
            if (go == null || go._destroyed)
            {
                return;
            }
            bool now = go.activeInHierarchy;
            if (now == go._lastActive)
            {
                return;
            }
            go._lastActive = now;
            foreach (var c in go._components.ToArray())
            {
                if (c._destroyed)
                {
                    continue;
                }
                if (now)
                {
                    if (!go.activeInHierarchy)
                    {
                        break;
                    }
                    Activate(c);
                }
                else
                {
                    Deactivate(c);
                }
            }
            foreach (var child in go._transform._children.ToArray())
            {
                RefreshActivation(child._gameObject);
            }
        }

        /// <summary>Awake (once) then OnEnable (if enabled) for a component on an active object.</summary>
        internal static void Activate(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null)
            {
                (c as Animator)?.Restart();
                return;
            }
            if (!mb._awoken)
            {
                mb._awoken = true;
                Messages.Call(mb, "Awake");
            }
            if (mb._destroyed || !mb.m_Enabled || mb._onEnableCalled || !mb._gameObject.activeInHierarchy)
            {
                return;
            }
            mb._onEnableCalled = true;
            Messages.Call(mb, "OnEnable");
            QueueStart(mb);
        }

        internal static void Deactivate(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            Scheduler.StopAllCoroutines(mb);
            if (mb._onEnableCalled)
            {
                mb._onEnableCalled = false;
                Messages.Call(mb, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || mb._destroyed || mb._gameObject == null || !mb._gameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.m_Enabled)
            {
                Activate(mb);
            }
            else if (mb._onEnableCalled)
            {
                mb._onEnableCalled = false;
                Messages.Call(mb, "OnDisable");
            }
        }

        private static void QueueStart(MonoBehaviour mb)
        {
            if (!mb._started && !mb._startQueued)
            {
                mb._startQueued = true;
                _pendingStart.Add(mb);
            }
        }

        /// <summary>Calls Start on every enabled, active script that has not started yet (also those
        /// added by other scripts' Start).</summary>
        internal static void RunStarts()
        {
            for (int round = 0; round < 100 && _pendingStart.Count > 0; round++)
            {
                var batch = _pendingStart.ToArray();
                _pendingStart.Clear();
                foreach (var mb in batch)
                {
                    mb._startQueued = false;
                    if (mb._destroyed || mb._started || !mb.isActiveAndEnabled)
                    {
                        continue;
                    }
                    mb._started = true;
                    var result = Messages.Call(mb, "Start");
                    if (result is IEnumerator routine && !mb._destroyed)
                    {
                        Scheduler.StartCoroutine(mb, routine, "Start");
                    }
                }
            }
        }

        // ---- ScriptableObjects ----

        internal static ScriptableObject CreateScriptableObject(Type type, Action<ScriptableObject> beforeAwake)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + type + " couldn't be created because it is not a concrete ScriptableObject type.");
                return null;
            }
            ScriptableObject so;
            try
            {
                so = (ScriptableObject)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            FieldSerializer.ApplyDefaults(so);
            Registry.AddScriptableObject(so);
            beforeAwake?.Invoke(so);
            Messages.Call(so, "Awake");
            if (!so._destroyed)
            {
                so._enabledCalled = true;
                Messages.Call(so, "OnEnable");
            }
            return so;
        }

        // ---- destroying ----

        internal static void Destroy(Object obj, float delay)
        {
            if (!Object.IsAlive(obj))
            {
                return;
            }
            if (delay > 0f)
            {
                Scheduler.DestroyLater(obj, delay);
                return;
            }
            if (!_pendingDestroy.Contains(obj))
            {
                _pendingDestroy.Add(obj);
            }
        }

        /// <summary>Destroys what Destroy asked for during this frame.</summary>
        internal static void FlushDestroys()
        {
            while (_pendingDestroy.Count > 0)
            {
                var batch = _pendingDestroy.ToArray();
                _pendingDestroy.Clear();
                foreach (var obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj) || obj._destroying)
            {
                return;
            }
            obj._destroying = true;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead (" + t.name + ").");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                case ScriptableObject so:
                    if (so._enabledCalled)
                    {
                        so._enabledCalled = false;
                        Messages.Call(so, "OnDisable");
                    }
                    Messages.Call(so, "OnDestroy");
                    MarkDestroyed(so);
                    break;
                default:
                    MarkDestroyed(obj);
                    break;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>(Hierarchy.DepthFirst(go, true));
            foreach (var g in all)
            {
                g._destroying = true;
                foreach (var c in g._components)
                {
                    c._destroying = true;
                }
            }
            foreach (var g in all)
            {
                if (g._lastActive)
                {
                    g._lastActive = false;
                    foreach (var c in g._components.ToArray())
                    {
                        Deactivate(c);
                    }
                }
            }
            foreach (var g in all)
            {
                foreach (var c in g._components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed)
                    {
                        Messages.Call(mb, "OnDestroy");
                    }
                }
            }
            if (go._destroyed)
            {
                return;
            }
            Hierarchy.Detach(go._transform);
            foreach (var g in all)
            {
                foreach (var c in g._components)
                {
                    MarkDestroyed(c);
                }
                MarkDestroyed(g);
            }
        }

        private static void DestroyComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                Deactivate(mb);
                if (mb._awoken)
                {
                    Messages.Call(mb, "OnDestroy");
                }
            }
            if (c._gameObject != null)
            {
                c._gameObject._components.Remove(c);
            }
            MarkDestroyed(c);
        }

        private static void MarkDestroyed(Object obj)
        {
            if (obj._destroyed)
            {
                return;
            }
            obj._destroyed = true;
            if (obj is MonoBehaviour mb)
            {
                Scheduler.StopAllCoroutines(mb);
                Scheduler.CancelInvoke(mb, null);
            }
            Object.ForgetInstanceId(obj.GetInstanceID());
            Registry.MarkDirty();
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?._gameObject;
            if (go == null)
            {
                return;
            }
            if (go._transform._parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                go = go._transform.root._gameObject;
            }
            go._dontDestroyOnLoad = true;
        }

        /// <summary>Destroys every scene object the way quitting does (OnDisable, OnDestroy).</summary>
        internal static void DestroyAll()
        {
            foreach (var root in Registry.Roots.ToArray())
            {
                DestroyNow(root);
            }
            FlushDestroys();
        }
    }

    /// <summary>Marks stand-in components that live on UI objects: adding one gives the object a RectTransform.</summary>
    internal interface RequiresRect
    {
    }
}
