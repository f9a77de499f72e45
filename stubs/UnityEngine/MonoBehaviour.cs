// Stand-in for UnityEngine.MonoBehaviour: the base of the game's scripts. Message methods (Awake,
// Start, Update, ...) are found by reflection in Stubs.Engine.Messages and called by the frame loop;
// coroutines and Invoke run on the scheduler in Stubs.Engine.Scheduler.
using System;
using System.Collections;
using Stubs.Engine;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // lifecycle state kept by Stubs.Engine.Lifecycle
        internal bool _awoken;
        internal bool _onEnableCalled;
        internal bool _started;
        internal bool _startQueued;

        public bool useGUILayout { get; set; }

        public bool runInEditMode { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Scheduler.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = Messages.CallForEnumerator(this, methodName, value);
            return routine == null ? null : Scheduler.StartCoroutine(this, routine, methodName);
        }

        [Obsolete("use StartCoroutine")]
        public Coroutine StartCoroutine_Auto(IEnumerator routine)
        {
            return StartCoroutine(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Scheduler.StopCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Scheduler.StopCoroutine(this, routine);
        }

        public void StopCoroutine(string methodName)
        {
            Scheduler.StopCoroutine(this, methodName);
        }

        public void StopAllCoroutines()
        {
            Scheduler.StopAllCoroutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            Scheduler.Invoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Scheduler.Invoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Scheduler.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Scheduler.CancelInvoke(this, methodName);
        }

        public bool IsInvoking()
        {
            return Scheduler.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return Scheduler.IsInvoking(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
