// Stand-in engine internals (not an engine API): the engine's serialization rules and the work built
// on them. A field is serialized when it is an instance field, not readonly, not [NonSerialized],
// public or [SerializeField], of a serializable type: primitives, enums, strings, engine objects,
// [Serializable] classes and structs (not abstract, not System types such as Dictionary), and
// one-dimensional arrays or List<T> of those. Used for Unity's defaults (null strings, arrays, lists
// and serializable classes made empty), Instantiate's deep copy, JsonUtility and the asset loader.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs.Engine
{
    internal static class FieldSerializer
    {
        internal const int MaxDepth = 10;
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> _fields = new ConcurrentDictionary<Type, FieldInfo[]>();
        private static readonly ConcurrentDictionary<Type, bool> _serializable = new ConcurrentDictionary<Type, bool>();

        /// <summary>The serialized fields of a type, base class fields first. The engine's own base classes
        /// (Object, Component, Behaviour, MonoBehaviour, ScriptableObject) contribute none.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            return _fields.GetOrAdd(type, t =>
            {
                var chain = new List<Type>();
                for (var c = t; c != null && c != typeof(object) && c != typeof(ValueType) && !IsEngineBase(c); c = c.BaseType)
                {
                    chain.Add(c);
                }
                chain.Reverse();
                var list = new List<FieldInfo>();
                foreach (var c in chain)
                {
                    foreach (var f in c.GetFields(Flags))
                    {
                        if (IsSerializedField(f))
                        {
                            list.Add(f);
                        }
                    }
                }
                return list.ToArray();
            });
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
            {
                return false;
            }
            if (f.Name.IndexOf('<') >= 0 && !f.IsDefined(typeof(SerializeField), false))
            {
                return false;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) && !f.IsDefined(typeof(SerializeReference), false))
            {
                return false;
            }
            return IsSerializableType(f.FieldType, true);
        }

        internal static bool IsSerializableType(Type t, bool allowContainer)
        {
            if (allowContainer)
            {
                var element = ElementType(t);
                if (element != null)
                {
                    return ElementType(element) == null && IsSerializableType(element, false);
                }
            }
            else if (ElementType(t) != null)
            {
                return false;
            }
            return _serializable.GetOrAdd(t, IsSerializableValue);
        }

        private static bool IsSerializableValue(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum)
            {
                return t != typeof(IntPtr) && t != typeof(UIntPtr);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsInterface || t.IsAbstract || t.IsPointer || t.IsArray || t.ContainsGenericParameters)
            {
                return false;
            }
            if (typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            var ns = t.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System."))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>The element type of a one-dimensional array or List&lt;T&gt;, else null.</summary>
        internal static Type ElementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return t.GetGenericArguments()[0];
            }
            return null;
        }

        internal static bool IsPlainClass(Type t)
        {
            return !t.IsValueType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && ElementType(t) == null;
        }

        private static bool HasReferenceFields(Type structType)
        {
            foreach (var f in Fields(structType))
            {
                if (!f.FieldType.IsValueType || (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && HasReferenceFields(f.FieldType)))
                {
                    return true;
                }
            }
            return false;
        }

        internal static object NewInstance(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            }
            catch (TargetInvocationException e)
            {
                EngineLog.WriteException(e.InnerException ?? e, null);
                return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        // ---- defaults ----

        /// <summary>Gives null serialized fields the engine's defaults: "" for strings, empty arrays and
        /// lists, new instances of serializable classes (engine-object fields stay null).</summary>
        internal static void ApplyDefaults(object obj)
        {
            ApplyDefaults(obj, 0);
        }

        private static void ApplyDefaults(object obj, int depth)
        {
            if (obj == null || depth > MaxDepth)
            {
                return;
            }
            foreach (var f in Fields(obj.GetType()))
            {
                var t = f.FieldType;
                var v = f.GetValue(obj);
                if (v == null)
                {
                    v = DefaultFor(t, depth);
                    if (v != null)
                    {
                        f.SetValue(obj, v);
                    }
                }
                else if (IsPlainClass(t))
                {
                    ApplyDefaults(v, depth + 1);
                }
                else if (t.IsValueType && !t.IsPrimitive && !t.IsEnum && HasReferenceFields(t))
                {
                    ApplyDefaults(v, depth + 1);
                    f.SetValue(obj, v);
                }
            }
        }

        private static object DefaultFor(Type t, int depth)
        {
            if (t == typeof(string))
            {
                return "";
            }
            var element = ElementType(t);
            if (element != null)
            {
                return t.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(t);
            }
            if (IsPlainClass(t) && depth < MaxDepth)
            {
                var created = NewInstance(t);
                ApplyDefaults(created, depth + 1);
                return created;
            }
            return null;
        }

        // ---- copying (Instantiate) ----

        /// <summary>Copies every serialized field from src to dst (same type), deep-copying plain data and
        /// mapping engine-object references through remap.</summary>
        internal static void CopyFields(object src, object dst, Func<Object, Object> remap)
        {
            foreach (var f in Fields(src.GetType()))
            {
                f.SetValue(dst, CloneValue(f.GetValue(src), f.FieldType, remap, 0));
            }
        }

        private static object CloneValue(object v, Type declared, Func<Object, Object> remap, int depth)
        {
            if (v == null)
            {
                return null;
            }
            if (v is Object o)
            {
                return Object.IsAlive(o) ? remap(o) : null;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string)
            {
                return v;
            }
            if (depth > MaxDepth)
            {
                return null;
            }
            var element = ElementType(declared) ?? ElementType(t);
            if (element != null && v is IList list)
            {
                if (t.IsArray)
                {
                    var arr = Array.CreateInstance(element, list.Count);
                    for (int i = 0; i < list.Count; i++)
                    {
                        arr.SetValue(CloneValue(list[i], element, remap, depth + 1), i);
                    }
                    return arr;
                }
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list)
                {
                    copy.Add(CloneValue(item, element, remap, depth + 1));
                }
                return copy;
            }
            if (t.IsValueType)
            {
                if (!HasReferenceFields(t))
                {
                    return v;
                }
                var boxed = NewInstance(t);
                CopyFieldsDeep(v, boxed, remap, depth + 1);
                return boxed;
            }
            var clone = NewInstance(t);
            CopyFieldsDeep(v, clone, remap, depth + 1);
            return clone;
        }

        private static void CopyFieldsDeep(object src, object dst, Func<Object, Object> remap, int depth)
        {
            foreach (var f in Fields(src.GetType()))
            {
                f.SetValue(dst, CloneValue(f.GetValue(src), f.FieldType, remap, depth));
            }
        }

        // ---- JSON ----

        /// <summary>The JSON form of an object's serialized fields (JsonUtility's form); engine objects are
        /// written by objectRef.</summary>
        internal static JObject ToJObject(object obj, Func<Object, JToken> objectRef)
        {
            return ToJObject(obj, objectRef, 0);
        }

        private static JObject ToJObject(object obj, Func<Object, JToken> objectRef, int depth)
        {
            var result = new JObject();
            if (obj == null)
            {
                return result;
            }
            foreach (var f in Fields(obj.GetType()))
            {
                result[f.Name] = ToToken(f.GetValue(obj), f.FieldType, objectRef, depth);
            }
            return result;
        }

        private static JToken ToToken(object v, Type declared, Func<Object, JToken> objectRef, int depth)
        {
            if (typeof(Object).IsAssignableFrom(declared))
            {
                return objectRef(v as Object);
            }
            if (declared == typeof(string))
            {
                return new JValue((string)v ?? "");
            }
            if (declared.IsEnum)
            {
                return new JValue(Convert.ToInt64(v ?? 0, CultureInfo.InvariantCulture));
            }
            if (declared.IsPrimitive)
            {
                if (declared == typeof(char))
                {
                    return new JValue((int)(char)v);
                }
                return new JValue(v);
            }
            var element = ElementType(declared);
            if (element != null)
            {
                var arr = new JArray();
                if (v is IList list && depth <= MaxDepth)
                {
                    foreach (var item in list)
                    {
                        arr.Add(ToToken(item, element, objectRef, depth + 1));
                    }
                }
                return arr;
            }
            if (depth > MaxDepth)
            {
                return new JObject();
            }
            if (v == null)
            {
                v = NewInstance(declared);
            }
            return ToJObject(v, objectRef, depth + 1);
        }

        /// <summary>Overwrites the fields of obj that the JSON object names (JsonUtility.FromJsonOverwrite);
        /// engine objects are read by resolve (token, field type).</summary>
        internal static void Overwrite(JObject json, object obj, Func<JToken, Type, Object> resolve, ISet<string> explicitNulls = null)
        {
            Overwrite(json, obj, resolve, explicitNulls, 0);
        }

        private static void Overwrite(JObject json, object obj, Func<JToken, Type, Object> resolve, ISet<string> explicitNulls, int depth)
        {
            foreach (var f in Fields(obj.GetType()))
            {
                var token = json[f.Name] ?? FormerName(json, f);
                if (token == null)
                {
                    continue;
                }
                if (token.Type == JTokenType.Null && typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    explicitNulls?.Add(f.Name);
                }
                if (TryRead(token, f.FieldType, f.GetValue(obj), resolve, depth, out var value))
                {
                    f.SetValue(obj, value);
                }
            }
        }

        private static JToken FormerName(JObject json, FieldInfo f)
        {
            foreach (UnityEngine.Serialization.FormerlySerializedAsAttribute a in f.GetCustomAttributes(typeof(UnityEngine.Serialization.FormerlySerializedAsAttribute), false))
            {
                var token = json[a.oldName];
                if (token != null)
                {
                    return token;
                }
            }
            return null;
        }

        internal static bool TryRead(JToken token, Type t, object existing, Func<JToken, Type, Object> resolve, int depth, out object value)
        {
            value = null;
            try
            {
                if (typeof(Object).IsAssignableFrom(t))
                {
                    value = token.Type == JTokenType.Null ? null : resolve(token, t);
                    return true;
                }
                if (t == typeof(string))
                {
                    value = token.Type == JTokenType.Null ? "" : token.Type == JTokenType.String ? (string)token : token.ToString(Newtonsoft.Json.Formatting.None);
                    return true;
                }
                if (t.IsEnum)
                {
                    if (token.Type == JTokenType.String)
                    {
                        value = Enum.Parse(t, (string)token, true);
                    }
                    else
                    {
                        value = Enum.ToObject(t, token.Value<long>());
                    }
                    return true;
                }
                if (t.IsPrimitive)
                {
                    if (token.Type == JTokenType.Null)
                    {
                        return false;
                    }
                    if (t == typeof(bool) && token.Type == JTokenType.Integer)
                    {
                        value = token.Value<long>() != 0;
                        return true;
                    }
                    if (t == typeof(char) && token.Type == JTokenType.Integer)
                    {
                        value = (char)token.Value<int>();
                        return true;
                    }
                    value = token.ToObject(t);
                    return true;
                }
                var element = ElementType(t);
                if (element != null)
                {
                    if (token.Type == JTokenType.Null)
                    {
                        value = t.IsArray ? (object)Array.CreateInstance(element, 0) : Activator.CreateInstance(t);
                        return true;
                    }
                    if (!(token is JArray arr) || depth > MaxDepth)
                    {
                        return false;
                    }
                    var items = new List<object>();
                    foreach (var item in arr)
                    {
                        items.Add(TryRead(item, element, null, resolve, depth + 1, out var v) ? v : (element.IsValueType ? Activator.CreateInstance(element) : null));
                    }
                    if (t.IsArray)
                    {
                        var a = Array.CreateInstance(element, items.Count);
                        for (int i = 0; i < items.Count; i++)
                        {
                            a.SetValue(items[i], i);
                        }
                        value = a;
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(t);
                        foreach (var item in items)
                        {
                            list.Add(item);
                        }
                        value = list;
                    }
                    return true;
                }
                if (depth > MaxDepth)
                {
                    return false;
                }
                if (token is JArray values && t.IsValueType)
                {
                    // vectors and colours may be written as [x, y, z(, w)]
                    var target = NewInstance(t);
                    var fields = Fields(t);
                    for (int i = 0; i < values.Count && i < fields.Length; i++)
                    {
                        if (TryRead(values[i], fields[i].FieldType, null, resolve, depth + 1, out var fv))
                        {
                            fields[i].SetValue(target, fv);
                        }
                    }
                    value = target;
                    return true;
                }
                if (!(token is JObject obj))
                {
                    return false;
                }
                var instance = t.IsValueType && existing != null ? existing : NewInstance(t);
                Overwrite(obj, instance, resolve, null, depth + 1);
                value = instance;
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException || e is Newtonsoft.Json.JsonException)
            {
                return false;
            }
        }
    }
}
