// Stand-in engine internals (not an engine API): runs coroutines (yield null, WaitForSeconds,
// WaitForSecondsRealtime and other custom yield instructions, WaitForEndOfFrame, WaitForFixedUpdate,
// nested IEnumerators and Coroutines, AsyncOperations), Invoke / InvokeRepeating and delayed Destroy,
// each at its point of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs.Engine
{
    public static class Scheduler
    {
        internal enum Wait
        {
            None,
            NextFrame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Coroutine,
            Operation
        }

        private sealed class InvokeEntry
        {
            internal MonoBehaviour Owner;
            internal string Method;
            internal float Time;
            internal float Rate;
            internal bool Cancelled;
        }

        private sealed class DelayedDestroy
        {
            internal Object Target;
            internal float Time;
        }

        private static readonly List<Coroutine> _running = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<DelayedDestroy> _destroys = new List<DelayedDestroy>();

        /// <summary>How many coroutines are running (for checks from outside).</summary>
        public static int RunningCoroutines
        {
            get { return _running.Count; }
        }

        internal static void Clear()
        {
            foreach (var co in _running)
            {
                co._done = true;
            }
            _running.Clear();
            _invokes.Clear();
            _destroys.Clear();
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner._destroyed)
            {
                return null;
            }
            if (!owner._gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { _owner = owner, _root = routine, _methodName = methodName };
            co._stack.Push(routine);
            _running.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Runs the coroutine until its next wait (or its end).</summary>
        private static void Step(Coroutine co)
        {
            co._wait = Wait.None;
            while (!co._done)
            {
                if (co._owner._destroyed)
                {
                    Stop(co);
                    return;
                }
                var top = co._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    EngineLog.WriteException(e, co._owner);
                    Finish(co);
                    return;
                }
                if (co._done)
                {
                    return;
                }
                if (!moved)
                {
                    co._stack.Pop();
                    if (co._stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                switch (top.Current)
                {
                    case null:
                        co._wait = Wait.NextFrame;
                        co._waitFrame = Clock.FrameCount;
                        return;
                    case WaitForSeconds w:
                        co._wait = Wait.Seconds;
                        co._waitUntil = Clock.Time + w._seconds;
                        co._waitFrame = Clock.FrameCount;
                        return;
                    case WaitForEndOfFrame _:
                        co._wait = Wait.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        co._wait = Wait.FixedUpdate;
                        return;
                    case Coroutine other:
                        if (other._done)
                        {
                            continue;
                        }
                        co._wait = Wait.Coroutine;
                        co._waitFor = other;
                        return;
                    case AsyncOperation op:
                        if (op.isDone)
                        {
                            continue;
                        }
                        co._wait = Wait.Operation;
                        co._waitOperation = op;
                        return;
                    case IEnumerator nested:
                        co._stack.Push(nested);
                        continue;
                    default:
                        co._wait = Wait.NextFrame;
                        co._waitFrame = Clock.FrameCount;
                        return;
                }
            }
        }

        private static void Finish(Coroutine co)
        {
            co._done = true;
            co._stack.Clear();
            _running.Remove(co);
            foreach (var waiter in _running.ToArray())
            {
                if (!waiter._done && waiter._wait == Wait.Coroutine && waiter._waitFor == co)
                {
                    waiter._waitFor = null;
                    Step(waiter);
                }
            }
        }

        private static void Stop(Coroutine co)
        {
            co._done = true;
            co._stack.Clear();
            _running.Remove(co);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return;
            }
            foreach (var co in _running.ToArray())
            {
                if (co._owner == (object)owner && co._root == routine)
                {
                    Stop(co);
                }
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && !routine._done)
            {
                Stop(routine);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (var co in _running.ToArray())
            {
                if (co._owner == (object)owner && co._methodName == methodName)
                {
                    Stop(co);
                }
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            for (int i = _running.Count - 1; i >= 0; i--)
            {
                if (i < _running.Count && _running[i]._owner == (object)owner)
                {
                    Stop(_running[i]);
                }
            }
        }

        private static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var co in _running.ToArray())
            {
                if (!co._done && ready(co))
                {
                    Step(co);
                }
            }
        }

        /// <summary>After Update: coroutines waiting a frame, for seconds, for a custom instruction or an operation.</summary>
        internal static void ResumeAfterUpdate()
        {
            Resume(co =>
            {
                switch (co._wait)
                {
                    case Wait.NextFrame:
                        return Clock.FrameCount > co._waitFrame;
                    case Wait.Seconds:
                        return Clock.FrameCount > co._waitFrame && Clock.Time >= co._waitUntil;
                    case Wait.Coroutine:
                        return co._waitFor == null || co._waitFor._done;
                    case Wait.Operation:
                        return co._waitOperation == null || co._waitOperation.isDone;
                    default:
                        return false;
                }
            });
            RunInvokes();
            RunDelayedDestroys();
        }

        internal static void ResumeAfterFixedUpdate()
        {
            Resume(co => co._wait == Wait.FixedUpdate);
        }

        internal static void ResumeEndOfFrame()
        {
            Resume(co => co._wait == Wait.EndOfFrame);
        }

        // ---- Invoke ----

        internal static void Invoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            if (Messages.Find(owner.GetType(), methodName) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            _invokes.Add(new InvokeEntry { Owner = owner, Method = methodName, Time = Clock.Time + Math.Max(0f, time), Rate = repeatRate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            foreach (var e in _invokes)
            {
                if (e.Owner == (object)owner && (methodName == null || e.Method == methodName))
                {
                    e.Cancelled = true;
                }
            }
            _invokes.RemoveAll(e => e.Cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string methodName)
        {
            foreach (var e in _invokes)
            {
                if (!e.Cancelled && e.Owner == (object)owner && (methodName == null || e.Method == methodName))
                {
                    return true;
                }
            }
            return false;
        }

        private static void RunInvokes()
        {
            foreach (var e in _invokes.ToArray())
            {
                if (e.Cancelled || Clock.Time < e.Time)
                {
                    continue;
                }
                if (e.Owner._destroyed)
                {
                    e.Cancelled = true;
                    continue;
                }
                if (e.Rate > 0f)
                {
                    e.Time += e.Rate;
                }
                else
                {
                    e.Cancelled = true;
                }
                Messages.Call(e.Owner, e.Method);
            }
            _invokes.RemoveAll(e => e.Cancelled);
        }

        // ---- delayed destroy ----

        internal static void DestroyLater(Object target, float delay)
        {
            _destroys.Add(new DelayedDestroy { Target = target, Time = Clock.Time + delay });
        }

        private static void RunDelayedDestroys()
        {
            if (_destroys.Count == 0)
            {
                return;
            }
            foreach (var d in _destroys.ToArray())
            {
                if (Clock.Time >= d.Time)
                {
                    _destroys.Remove(d);
                    Lifecycle.Destroy(d.Target, 0f);
                }
            }
        }
    }
}
