// Stand-in for UnityEngine.Object: the base of every engine object. Holds the name and instance id,
// gives destroyed objects Unity's "equal to null" semantics (== / != / implicit bool), and offers
// Instantiate, Destroy, DontDestroyOnLoad and FindObjectOfType(s) over the headless engine in Stubs.Engine.
using System;
using System.Collections.Generic;
using Stubs.Engine;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextInstanceId;
        private static readonly Dictionary<int, WeakReference<Object>> _byId = new Dictionary<int, WeakReference<Object>>();

        private readonly int _instanceId;
        private string _name = "";
        internal bool _destroyed;
        /// <summary>Set while its OnDisable / OnDestroy run, so destroying it again from them does nothing.</summary>
        internal bool _destroying;

        public Object()
        {
            lock (_byId)
            {
                _instanceId = ++_nextInstanceId;
                _byId[_instanceId] = new WeakReference<Object>(this);
            }
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        public HideFlags hideFlags { get; set; }

        internal virtual string GetName()
        {
            return _name;
        }

        internal virtual void SetName(string value)
        {
            _name = value ?? "";
        }

        public int GetInstanceID()
        {
            return _instanceId;
        }

        /// <summary>The live object with this instance id, or null.</summary>
        internal static Object FindByInstanceId(int id)
        {
            lock (_byId)
            {
                if (_byId.TryGetValue(id, out var weak) && weak.TryGetTarget(out var obj) && !obj._destroyed)
                {
                    return obj;
                }
            }
            return null;
        }

        internal static void ForgetInstanceId(int id)
        {
            lock (_byId)
            {
                _byId.Remove(id);
            }
        }

        internal static bool IsAlive(Object o)
        {
            return (object)o != null && !o._destroyed;
        }

        public override string ToString()
        {
            return IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null";
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return !IsAlive(this);
            }
            var o = other as Object;
            return (object)o != null && this == o;
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !IsAlive(x);
            bool yNull = !IsAlive(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return IsAlive(exists);
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, null, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Instantiate(original, parent, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, true, position, rotation);
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            Lifecycle.Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Lifecycle.Destroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Lifecycle.DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            Lifecycle.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Lifecycle.DontDestroyOnLoad(target);
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)Registry.FindObjectOfType(typeof(T), false);
        }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            return (T)Registry.FindObjectOfType(typeof(T), includeInactive);
        }

        public static Object FindObjectOfType(Type type)
        {
            return Registry.FindObjectOfType(type, false);
        }

        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            return Registry.FindObjectOfType(type, includeInactive);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Registry.FindObjectsOfType<T>(false);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            return Registry.FindObjectsOfType<T>(includeInactive);
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Registry.FindObjectsOfType(type, false);
        }

        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            return Registry.FindObjectsOfType(type, includeInactive);
        }
    }

    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }
}
