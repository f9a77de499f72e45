// Stand-in engine internals (not an engine API): finds a type by full name (or plain name) in any
// loaded assembly, for prefab and asset files and ScriptableObject.CreateInstance(string).
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace Stubs.Engine
{
    public static class TypeResolver
    {
        private static readonly ConcurrentDictionary<string, Type> _cache = new ConcurrentDictionary<string, Type>();

        public static Type Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (_cache.TryGetValue(name, out var cached))
            {
                return cached;
            }
            var type = Type.GetType(name, false);
            if (type == null)
            {
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = asm.GetType(name, false);
                    if (type != null)
                    {
                        break;
                    }
                }
            }
            if (type == null && name.IndexOf('.') < 0)
            {
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = asm.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    foreach (var t in types)
                    {
                        if (t != null && t.Name == name)
                        {
                            type = t;
                            break;
                        }
                    }
                    if (type != null)
                    {
                        break;
                    }
                }
            }
            if (type != null)
            {
                _cache[name] = type;
            }
            return type;
        }
    }
}
