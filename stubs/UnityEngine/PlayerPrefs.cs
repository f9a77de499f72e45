// Stand-in for UnityEngine.PlayerPrefs: typed key/value settings kept in the file "PlayerPrefs.json"
// under Application.persistentDataPath, written on every change (and by Save). A different data
// folder (environment variable changed) is a different set of settings.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs.Engine;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static readonly object _lock = new object();
        private static Dictionary<string, object> _values;
        private static string _loadedFrom;

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Get(key, out var v) && v is int i ? i : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Get(key, out var v) && v is float f ? f : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, out var v) && v is string s ? s : defaultValue;
        }

        public static bool HasKey(string key)
        {
            lock (_lock)
            {
                return Values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (_lock)
            {
                if (Values.Remove(key))
                {
                    Write();
                }
            }
        }

        public static void DeleteAll()
        {
            lock (_lock)
            {
                Values.Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (_lock)
            {
                Write();
            }
        }

        /// <summary>Forgets the cached values so the next access reads the file again.</summary>
        internal static void Unload()
        {
            lock (_lock)
            {
                _values = null;
                _loadedFrom = null;
            }
        }

        private static void Set(string key, object value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            lock (_lock)
            {
                Values[key] = value;
                Write();
            }
        }

        private static bool Get(string key, out object value)
        {
            lock (_lock)
            {
                return Values.TryGetValue(key ?? "", out value);
            }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, FileName);
                if (_values == null || _loadedFrom != path)
                {
                    _values = Read(path);
                    _loadedFrom = path;
                }
                return _values;
            }
        }

        private static Dictionary<string, object> Read(string path)
        {
            var result = new Dictionary<string, object>();
            if (!File.Exists(path))
            {
                return result;
            }
            try
            {
                var root = JObject.Parse(File.ReadAllText(path));
                foreach (var prop in root.Properties())
                {
                    var entry = prop.Value as JObject;
                    if (entry == null)
                    {
                        continue;
                    }
                    var type = (string)entry["type"];
                    var v = entry["value"];
                    switch (type)
                    {
                        case "int": result[prop.Name] = v.Value<int>(); break;
                        case "float": result[prop.Name] = v.Value<float>(); break;
                        default: result[prop.Name] = v.Value<string>() ?? ""; break;
                    }
                }
            }
            catch (Exception e)
            {
                EngineLog.Write(LogType.Warning, "PlayerPrefs: could not read " + path + ": " + e.Message, null);
            }
            return result;
        }

        private static void Write()
        {
            var root = new JObject();
            foreach (var pair in Values)
            {
                string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                root[pair.Key] = new JObject { ["type"] = type, ["value"] = JToken.FromObject(pair.Value) };
            }
            File.WriteAllText(_loadedFrom, root.ToString(Formatting.Indented));
        }
    }
}
