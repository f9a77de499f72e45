// Stand-in for StrangeIoC's signals (strange.extensions.signal.impl): Signal and Signal<T>...Signal<T1,T2,T3,T4>.
// A listener added twice is called once; once-listeners are removed after their first dispatch;
// removing a listener during a dispatch is safe. RemoveListenerAll is the name this tree calls
// for dropping every listener; RemoveAllListeners is the same.
using System;
using System.Collections.Generic;
using strange.extensions.signal.api;
using Stubs.StrangeIoC;

namespace strange.extensions.signal.impl
{
    /// <summary>StrangeIoC's signal without arguments.</summary>
    public class Signal : IBaseSignal
    {
        private readonly ListenerSet<Action> _listeners = new ListenerSet<Action>();

        public void AddListener(Action callback)
        {
            _listeners.Add(callback);
        }

        public void AddOnce(Action callback)
        {
            _listeners.AddOnce(callback);
        }

        public void RemoveListener(Action callback)
        {
            _listeners.Remove(callback);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void RemoveListenerAll()
        {
            _listeners.Clear();
        }

        public void Dispatch()
        {
            _listeners.Invoke(listener => listener());
        }

        void IBaseSignal.Dispatch(object[] args)
        {
            if ((args == null ? 0 : args.Length) != 0)
            {
                throw new ArgumentException("Signal expects 0 argument(s)");
            }
            Dispatch();
        }

        public List<Type> GetTypes()
        {
            return new List<Type>();
        }
    }

    /// <summary>StrangeIoC's signal with 1 argument.</summary>
    public class Signal<T> : IBaseSignal
    {
        private readonly ListenerSet<Action<T>> _listeners = new ListenerSet<Action<T>>();

        public void AddListener(Action<T> callback)
        {
            _listeners.Add(callback);
        }

        public void AddOnce(Action<T> callback)
        {
            _listeners.AddOnce(callback);
        }

        public void RemoveListener(Action<T> callback)
        {
            _listeners.Remove(callback);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void RemoveListenerAll()
        {
            _listeners.Clear();
        }

        public void Dispatch(T arg1)
        {
            _listeners.Invoke(listener => listener(arg1));
        }

        void IBaseSignal.Dispatch(object[] args)
        {
            if ((args == null ? 0 : args.Length) != 1)
            {
                throw new ArgumentException("Signal expects 1 argument(s)");
            }
            Dispatch((T)args[0]);
        }

        public List<Type> GetTypes()
        {
            return new List<Type> { typeof(T) };
        }
    }

    /// <summary>StrangeIoC's signal with 2 arguments.</summary>
    public class Signal<T1, T2> : IBaseSignal
    {
        private readonly ListenerSet<Action<T1, T2>> _listeners = new ListenerSet<Action<T1, T2>>();

        public void AddListener(Action<T1, T2> callback)
        {
            _listeners.Add(callback);
        }

        public void AddOnce(Action<T1, T2> callback)
        {
            _listeners.AddOnce(callback);
        }

        public void RemoveListener(Action<T1, T2> callback)
        {
            _listeners.Remove(callback);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void RemoveListenerAll()
        {
            _listeners.Clear();
        }

        public void Dispatch(T1 arg1, T2 arg2)
        {
            _listeners.Invoke(listener => listener(arg1, arg2));
        }

        void IBaseSignal.Dispatch(object[] args)
        {
            if ((args == null ? 0 : args.Length) != 2)
            {
                throw new ArgumentException("Signal expects 2 argument(s)");
            }
            Dispatch((T1)args[0], (T2)args[1]);
        }

        public List<Type> GetTypes()
        {
            return new List<Type> { typeof(T1), typeof(T2) };
        }
    }

    /// <summary>StrangeIoC's signal with 3 arguments.</summary>
    public class Signal<T1, T2, T3> : IBaseSignal
    {
        private readonly ListenerSet<Action<T1, T2, T3>> _listeners = new ListenerSet<Action<T1, T2, T3>>();

        public void AddListener(Action<T1, T2, T3> callback)
        {
            _listeners.Add(callback);
        }

        public void AddOnce(Action<T1, T2, T3> callback)
        {
            _listeners.AddOnce(callback);
        }

        public void RemoveListener(Action<T1, T2, T3> callback)
        {
            _listeners.Remove(callback);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void RemoveListenerAll()
        {
            _listeners.Clear();
        }

        public void Dispatch(T1 arg1, T2 arg2, T3 arg3)
        {
            _listeners.Invoke(listener => listener(arg1, arg2, arg3));
        }

        void IBaseSignal.Dispatch(object[] args)
        {
            if ((args == null ? 0 : args.Length) != 3)
            {
                throw new ArgumentException("Signal expects 3 argument(s)");
            }
            Dispatch((T1)args[0], (T2)args[1], (T3)args[2]);
        }

        public List<Type> GetTypes()
        {
            return new List<Type> { typeof(T1), typeof(T2), typeof(T3) };
        }
    }

    /// <summary>StrangeIoC's signal with 4 arguments.</summary>
    public class Signal<T1, T2, T3, T4> : IBaseSignal
    {
        private readonly ListenerSet<Action<T1, T2, T3, T4>> _listeners = new ListenerSet<Action<T1, T2, T3, T4>>();

        public void AddListener(Action<T1, T2, T3, T4> callback)
        {
            _listeners.Add(callback);
        }

        public void AddOnce(Action<T1, T2, T3, T4> callback)
        {
            _listeners.AddOnce(callback);
        }

        public void RemoveListener(Action<T1, T2, T3, T4> callback)
        {
            _listeners.Remove(callback);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void RemoveListenerAll()
        {
            _listeners.Clear();
        }

        public void Dispatch(T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            _listeners.Invoke(listener => listener(arg1, arg2, arg3, arg4));
        }

        void IBaseSignal.Dispatch(object[] args)
        {
            if ((args == null ? 0 : args.Length) != 4)
            {
                throw new ArgumentException("Signal expects 4 argument(s)");
            }
            Dispatch((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3]);
        }

        public List<Type> GetTypes()
        {
            return new List<Type> { typeof(T1), typeof(T2), typeof(T3), typeof(T4) };
        }
    }
}
