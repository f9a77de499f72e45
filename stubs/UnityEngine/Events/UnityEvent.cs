// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with zero to four arguments,
// holding runtime listeners and the persistent (inspector-made) calls a prefab lists. Persistent calls
// run first, then the runtime listeners. Listener exceptions are logged and do not stop the other
// listeners, as in the engine.
//
// A prefab writes the persistent calls of a UnityEvent field in a plain form:
//   "m_OnClick": { "calls": [ { "target": "./Panel", "type": "Full.Type.Name", "method": "OnCloseClicked",
//                              "argument": 2 } ] }
// target: the object ("." the prefab's root, "./A/B" inside it) or an asset path; type: the component
// on that object whose method is called (left out: the first component that has the method); method:
// a public or private instance method with no parameter or one; argument (optional): a fixed value
// for the one parameter (number, boolean, string, or an asset path for an engine object). Without an
// argument a one-parameter method receives the event's own first argument (dynamic call), and a method
// with as many parameters as the event has arguments receives them all.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Stubs.Engine;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public enum PersistentListenerMode
    {
        EventDefined = 0,
        Void = 1,
        Object = 2,
        Int = 3,
        Float = 4,
        String = 5,
        Bool = 6
    }

    public enum UnityEventCallState
    {
        Off = 0,
        EditorAndRuntime = 1,
        RuntimeOnly = 2
    }

    /// <summary>One persistent call of a UnityEvent, as a prefab lists it.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string type;
        public string method;
        public string argument;

        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>The object the method runs on: a component of the target object (by type name, or
        /// the first that has the method), or the target itself (an asset or a component).</summary>
        internal object ResolveReceiver()
        {
            if (!Object.IsAlive(target))
            {
                return null;
            }
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
            {
                return target;
            }
            foreach (var c in go.GetComponents<Component>())
            {
                var t = c.GetType();
                if (!string.IsNullOrEmpty(type))
                {
                    if (t.FullName == type || t.Name == type)
                    {
                        return c;
                    }
                }
                else if (FindMethod(t, 1) != null || FindMethod(t, 0) != null)
                {
                    return c;
                }
            }
            if (string.IsNullOrEmpty(type) || type == "UnityEngine.GameObject" || type == "GameObject")
            {
                return go;
            }
            return null;
        }

        internal MethodInfo FindMethod(Type t, int parameters)
        {
            for (var c = t; c != null; c = c.BaseType)
            {
                foreach (var m in c.GetMethods(Flags | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == method && m.GetParameters().Length == parameters && !m.ContainsGenericParameters)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        /// <summary>Calls the method; args are the event's own arguments.</summary>
        internal void Invoke(object[] args)
        {
            var receiver = ResolveReceiver();
            if (receiver == null)
            {
                Debug.LogWarning("UnityEvent: no receiver for the persistent call " + type + "." + method + ".");
                return;
            }
            var t = receiver.GetType();
            bool hasArgument = !string.IsNullOrEmpty(argument);
            var full = !hasArgument && args.Length > 1 ? FindMethod(t, args.Length) : null;
            var m = full ?? (hasArgument || args.Length > 0 ? FindMethod(t, 1) ?? FindMethod(t, 0) : FindMethod(t, 0) ?? FindMethod(t, 1));
            if (m == null)
            {
                Debug.LogWarning("UnityEvent: " + t.Name + " has no method " + method + " with at most one parameter.");
                return;
            }
            object[] callArgs = full != null ? args : new object[0];
            if (full == null && m.GetParameters().Length == 1)
            {
                var p = m.GetParameters()[0].ParameterType;
                object value;
                if (hasArgument)
                {
                    value = Convert(argument, p);
                }
                else if (args.Length > 0 && (args[0] == null ? !p.IsValueType : p.IsInstanceOfType(args[0])))
                {
                    value = args[0];
                }
                else
                {
                    value = p.IsValueType ? Activator.CreateInstance(p) : null;
                }
                callArgs = new[] { value };
            }
            try
            {
                m.Invoke(receiver, callArgs);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
            }
        }

        private static object Convert(string text, Type p)
        {
            if (p == typeof(string))
            {
                return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
            }
            if (typeof(Object).IsAssignableFrom(p))
            {
                return Resources.Load(text.Trim('"'), p);
            }
            if (p.IsEnum)
            {
                return Enum.Parse(p, text.Trim('"'), true);
            }
            if (p == typeof(bool))
            {
                return text == "1" || string.Equals(text.Trim('"'), "true", StringComparison.OrdinalIgnoreCase);
            }
            return System.Convert.ChangeType(text.Trim('"'), p, CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        internal readonly List<Delegate> _listeners = new List<Delegate>();

        /// <summary>The persistent calls (a prefab's "calls" list).</summary>
        [SerializeField]
        internal List<PersistentCall> calls = new List<PersistentCall>();

        private bool[] _callOff;

        internal void Add(Delegate d)
        {
            if (d != null)
            {
                _listeners.Add(d);
            }
        }

        internal void Remove(Delegate d)
        {
            for (int i = _listeners.Count - 1; i >= 0; i--)
            {
                if (Equals(_listeners[i], d))
                {
                    _listeners.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>Calls the persistent calls, then each listener present when the call starts, logging
        /// their exceptions.</summary>
        internal void Call(Action<Delegate> invoke, params object[] args)
        {
            if (calls != null)
            {
                var persistent = calls.ToArray();
                for (int i = 0; i < persistent.Length; i++)
                {
                    if (persistent[i] == null || (_callOff != null && i < _callOff.Length && _callOff[i]))
                    {
                        continue;
                    }
                    var call = persistent[i];
                    Messages.Guard(() => call.Invoke(args), null);
                }
            }
            foreach (var d in _listeners.ToArray())
            {
                Messages.Guard(() => invoke(d), null);
            }
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        /// <summary>The number of runtime listeners (a stand-in helper).</summary>
        internal int ListenerCount
        {
            get { return _listeners.Count; }
        }

        public int GetPersistentEventCount()
        {
            return calls == null ? 0 : calls.Count;
        }

        public string GetPersistentMethodName(int index)
        {
            return calls != null && index >= 0 && index < calls.Count && calls[index] != null ? calls[index].method ?? "" : "";
        }

        public Object GetPersistentTarget(int index)
        {
            return calls != null && index >= 0 && index < calls.Count && calls[index] != null ? calls[index].target : null;
        }

        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
            if (calls == null || index < 0 || index >= calls.Count)
            {
                return;
            }
            if (_callOff == null || _callOff.Length < calls.Count)
            {
                Array.Resize(ref _callOff, calls.Count);
            }
            _callOff[index] = state == UnityEventCallState.Off;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Remove(call);
        }

        public void Invoke()
        {
            Call(d => ((UnityAction)d)());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            Call(d => ((UnityAction<T0>)d)(arg0), arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            Call(d => ((UnityAction<T0, T1>)d)(arg0, arg1), arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0, T1, T2> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            Call(d => ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2), arg0, arg1, arg2);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0, T1, T2, T3> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            Call(d => ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3), arg0, arg1, arg2, arg3);
        }
    }
}
