// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with zero to four arguments,
// holding runtime listeners only (no persistent, inspector-made calls exist without scenes). Listener
// exceptions are logged and do not stop the other listeners, as in the engine.
using System;
using System.Collections.Generic;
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

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        internal readonly List<Delegate> _listeners = new List<Delegate>();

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

        /// <summary>Calls each listener present when the call starts, logging their exceptions.</summary>
        internal void Call(Action<Delegate> invoke)
        {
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
            return 0;
        }

        public string GetPersistentMethodName(int index)
        {
            return "";
        }

        public Object GetPersistentTarget(int index)
        {
            return null;
        }

        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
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
            Call(d => ((UnityAction<T0>)d)(arg0));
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
            Call(d => ((UnityAction<T0, T1>)d)(arg0, arg1));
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
            Call(d => ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2));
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
            Call(d => ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3));
        }
    }
}
