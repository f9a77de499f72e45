// Stand-in engine internals (not an engine API): finds the engine's message methods (Awake, Start,
// Update, OnEnable, OnApplicationPause, ...) on a script type by reflection, at any access level and in
// base classes, caches them per type, and calls them with exceptions logged as the engine does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs.Engine
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly ConcurrentDictionary<(Type, string, Type), MethodInfo> _cache = new ConcurrentDictionary<(Type, string, Type), MethodInfo>();

        /// <summary>The message method: one taking argType (when given), else one with no parameters.</summary>
        internal static MethodInfo Find(Type type, string name, Type argType = null)
        {
            return _cache.GetOrAdd((type, name, argType), key => Lookup(key.Item1, key.Item2, key.Item3));
        }

        private static MethodInfo Lookup(Type type, string name, Type argType)
        {
            MethodInfo noArgs = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    var ps = m.GetParameters();
                    if (argType != null && ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType))
                    {
                        return m;
                    }
                    if (ps.Length == 0 && noArgs == null)
                    {
                        noArgs = m;
                    }
                }
                if (noArgs != null)
                {
                    return noArgs;
                }
            }
            return noArgs;
        }

        internal static bool Has(Object target, string name)
        {
            return Find(target.GetType(), name) != null;
        }

        /// <summary>Calls the message if the target has it; returns what it returned.</summary>
        internal static object Call(Object target, string name)
        {
            var m = Find(target.GetType(), name);
            return m == null ? null : Invoke(target, m, null);
        }

        internal static object Call(Object target, string name, object arg, Type argType)
        {
            var m = Find(target.GetType(), name, argType);
            if (m == null)
            {
                return null;
            }
            return Invoke(target, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
        }

        internal static object Invoke(Object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                EngineLog.WriteException(e.InnerException ?? e, target);
            }
            catch (Exception e)
            {
                EngineLog.WriteException(e, target);
            }
            return null;
        }

        /// <summary>Runs an action from the engine (a listener, a callback) with exceptions logged.</summary>
        internal static void Guard(Action action, Object context)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                EngineLog.WriteException(e.InnerException ?? e, context);
            }
            catch (Exception e)
            {
                EngineLog.WriteException(e, context);
            }
        }

        /// <summary>Calls a method by name that returns an IEnumerator (StartCoroutine(string)).</summary>
        internal static IEnumerator CallForEnumerator(MonoBehaviour target, string name, object value)
        {
            var m = Find(target.GetType(), name, value?.GetType() ?? typeof(object));
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            return Invoke(target, m, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
        }

        /// <summary>GameObject.SendMessage: calls the method on every script of an active object.</summary>
        internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (var c in go._components.ToArray())
            {
                if (!(c is MonoBehaviour) || c._destroyed)
                {
                    continue;
                }
                var m = Find(c.GetType(), name, hasValue ? (value?.GetType() ?? typeof(object)) : null);
                if (m == null)
                {
                    continue;
                }
                received = true;
                Invoke(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }
    }
}
