// Stand-in for UnityEngine.JsonUtility with the engine's rules (Stubs.Engine.Serialization): public
// and [SerializeField] fields of serializable types, no properties, no dictionaries, arrays and
// List<T>, enums as numbers, engine objects as {"instanceID": n}; pretty printing indents by four.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs.Engine;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            var type = obj.GetType();
            if (type.IsPrimitive || obj is string || type.IsEnum || type.IsArray)
            {
                return "{}";
            }
            var json = FieldSerializer.ToJObject(obj, ObjectRef);
            if (!prettyPrint)
            {
                return json.ToString(Formatting.None);
            }
            using (var sw = new StringWriter())
            {
                using (var writer = new JsonTextWriter(sw) { Formatting = Formatting.Indented, Indentation = 4, IndentChar = ' ' })
                {
                    json.WriteTo(writer);
                }
                return sw.ToString();
            }
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            var parsed = Parse(json);
            var instance = FieldSerializer.NewInstance(type);
            FieldSerializer.Overwrite(parsed, instance, Resolve);
            return instance;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            FieldSerializer.Overwrite(Parse(json), objectToOverwrite, Resolve);
        }

        private static JObject Parse(string json)
        {
            JToken token;
            try
            {
                // Strings stay strings, as in Unity: no date tokens from ISO text.
                token = JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            var obj = token as JObject;
            if (obj == null)
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            return obj;
        }

        private static JToken ObjectRef(Object o)
        {
            return new JObject { ["instanceID"] = Object.IsAlive(o) ? o.GetInstanceID() : 0 };
        }

        private static Object Resolve(JToken token, Type type)
        {
            if (token is JObject o && o["instanceID"] != null)
            {
                var found = Object.FindByInstanceId((int)o["instanceID"]);
                return type.IsInstanceOfType(found) ? found : null;
            }
            return null;
        }
    }
}
