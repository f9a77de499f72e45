// Stand-in internals for StrangeIoC's signals (not a StrangeIoC API): the listener bookkeeping shared by
// Signal and Signal<T>...Signal<T1,T2,T3,T4>.
using System;
using System.Collections.Generic;

namespace Stubs.StrangeIoC
{
    /// <summary>
    /// The listeners of one signal: the lasting ones and the once-listeners. A delegate already
    /// present is not added again; a dispatch works on a snapshot, so listeners may be added or
    /// removed from inside a listener; one removed during a dispatch is not called by it any more.
    /// </summary>
    public sealed class ListenerSet<TDelegate> where TDelegate : Delegate
    {
        private readonly List<TDelegate> _listeners = new List<TDelegate>();
        private readonly List<TDelegate> _onceListeners = new List<TDelegate>();

        public void Add(TDelegate listener)
        {
            if (listener != null && !_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        public void AddOnce(TDelegate listener)
        {
            if (listener != null && !_onceListeners.Contains(listener))
            {
                _onceListeners.Add(listener);
            }
        }

        public void Remove(TDelegate listener)
        {
            if (listener == null)
            {
                return;
            }
            _listeners.Remove(listener);
            _onceListeners.Remove(listener);
        }

        public void Clear()
        {
            _listeners.Clear();
            _onceListeners.Clear();
        }

        /// <summary>Calls every listener through <paramref name="invoke"/>; once-listeners are dropped before their call.</summary>
        public void Invoke(Action<TDelegate> invoke)
        {
            if (_listeners.Count > 0)
            {
                TDelegate[] lasting = _listeners.ToArray();
                foreach (TDelegate listener in lasting)
                {
                    if (_listeners.Contains(listener))
                    {
                        invoke(listener);
                    }
                }
            }
            if (_onceListeners.Count > 0)
            {
                TDelegate[] once = _onceListeners.ToArray();
                foreach (TDelegate listener in once)
                {
                    if (_onceListeners.Remove(listener))
                    {
                        invoke(listener);
                    }
                }
            }
        }
    }
}
