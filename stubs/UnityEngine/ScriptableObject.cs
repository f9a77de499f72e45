// Stand-in for UnityEngine.ScriptableObject: a data asset. CreateInstance builds one with Unity's
// serialized defaults and calls its Awake and OnEnable; assets shipped under Resources are loaded by
// Stubs.Engine.ResourceStore.
using System;
using Stubs.Engine;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal bool _enabledCalled;

        public static ScriptableObject CreateInstance(string className)
        {
            var type = TypeResolver.Find(className);
            return type == null ? null : CreateInstance(type);
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            return Lifecycle.CreateScriptableObject(type, null);
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public void SetDirty()
        {
        }
    }

    /// <summary>A script run by Animator states; the stand-in Animator only keeps state, so these
    /// callbacks are called by nothing unless a later animation stand-in drives them.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
        {
        }

        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash)
        {
        }
    }
}
