// Stand-in for UnityEngine.GameObject: a named node with active flags, tag, layer and components
// (a Transform or RectTransform first). Activation changes drive the lifecycle in Stubs.Engine.Lifecycle.
using System;
using System.Collections.Generic;
using Stubs.Engine;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        /// <summary>activeInHierarchy as the lifecycle last saw it (to find changes).</summary>
        internal bool _lastActive;
        /// <summary>Part of a loaded prefab asset: never in the scene, never active in hierarchy.</summary>
        internal bool _isTemplate;
        internal bool _dontDestroyOnLoad;
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool template)
        {
            base.SetName(name);
            _isTemplate = template;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Registry.AddComponent(_transform);
            if (!template)
            {
                Registry.AddRoot(this);
                _lastActive = true;
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public int layer { get; set; }

        public bool isStatic { get; set; }

        public string tag
        {
            get { return _tag; }
            set { _tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public Scene scene
        {
            get { return SceneManager.GetActiveScene(); }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                var go = this;
                while (true)
                {
                    if (!go._activeSelf || go._destroyed)
                    {
                        return false;
                    }
                    var parent = go._transform._parent;
                    if (parent == null)
                    {
                        return !go._isTemplate;
                    }
                    go = parent._gameObject;
                }
            }
        }

        /// <summary>Active in its own hierarchy, ignoring whether it is a prefab asset (used by the
        /// component searches, which on prefab assets look at the active flags alone).</summary>
        internal bool ActiveInOwnHierarchy
        {
            get
            {
                for (var t = _transform; t != null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        [Obsolete("use activeSelf / activeInHierarchy")]
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (_destroyed || _activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            Lifecycle.RefreshActivation(this);
        }

        public bool CompareTag(string tag)
        {
            return _tag == tag;
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Lifecycle.AddComponent(this, componentType, true);
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components)
            {
                if (c is T t && IsAlive(c))
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in _components)
            {
                if (type.IsInstanceOfType(c) && IsAlive(c))
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (var c in _components)
            {
                if (IsAlive(c) && (c.GetType().Name == type || c.GetType().FullName == type))
                {
                    return c;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in _components)
            {
                if (c is T t && IsAlive(c))
                {
                    results.Add(t);
                }
            }
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (var c in _components)
            {
                if (type.IsInstanceOfType(c) && IsAlive(c))
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var go in Hierarchy.DepthFirst(this, includeInactive))
            {
                var c = go.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var go in Hierarchy.DepthFirst(this, includeInactive))
            {
                var c = go.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren(false, results);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (var go in Hierarchy.DepthFirst(this, includeInactive))
            {
                foreach (var c in go._components)
                {
                    if (c is T t && IsAlive(c))
                    {
                        results.Add(t);
                    }
                }
            }
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            foreach (var go in Hierarchy.DepthFirst(this, includeInactive))
            {
                list.AddRange(go.GetComponents(type));
            }
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = _transform; t != null; t = t._parent)
            {
                if (!includeInactive && !t._gameObject.ActiveInOwnHierarchy)
                {
                    continue;
                }
                var c = t._gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        public Component GetComponentInParent(Type type)
        {
            for (var t = _transform; t != null; t = t._parent)
            {
                if (!t._gameObject.ActiveInOwnHierarchy)
                {
                    continue;
                }
                var c = t._gameObject.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (var t = _transform; t != null; t = t._parent)
            {
                if (!includeInactive && !t._gameObject.ActiveInOwnHierarchy)
                {
                    continue;
                }
                list.AddRange(t._gameObject.GetComponents<T>());
            }
            return list.ToArray();
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Messages.Send(this, methodName, value, true, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Messages.Send(this, methodName, null, false, options);
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            foreach (var go in Hierarchy.DepthFirst(this, false))
            {
                Messages.Send(go, methodName, parameter, parameter != null, SendMessageOptions.DontRequireReceiver);
            }
        }

        // ---- finding ----

        /// <summary>The first active object with this name, or with this path ("A/B/C"; a leading "/"
        /// anchors at the roots).</summary>
        public static GameObject Find(string name)
        {
            return Hierarchy.FindActive(name);
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in Hierarchy.AllSceneObjects(false))
            {
                if (go.CompareTag(tag))
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in Hierarchy.AllSceneObjects(false))
            {
                if (go.CompareTag(tag))
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
