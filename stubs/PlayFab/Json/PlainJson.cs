// Stand-in internals (not a PlayFab API): the JSON rules of the SDK's simple JSON, done by
// Newtonsoft.Json. Loose JSON is read into plain values (string, long, double, bool, null,
// JsonObject, JsonArray); typed reads fill public fields and properties; enums are written by name.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using PlayFab.Json;

namespace Stubs.PlayFab
{
    public static class PlainJson
    {
        /// <summary>The serializer settings every PlayFab JSON read and write uses.</summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
            FloatParseHandling = FloatParseHandling.Double,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            Converters = { new StringEnumConverter(), new PlainValueConverter() }
        };

        private static readonly JsonSerializer _serializer = JsonSerializer.Create(Settings);

        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, Settings);
        }

        /// <summary>Reads JSON text into plain values; null or blank text gives null.</summary>
        public static object Parse(string json)
        {
            JToken token = ParseToken(json);
            return token == null ? null : ToPlain(token);
        }

        /// <summary>
        /// Reads JSON text as the given type. Loose types (object, JsonObject, JsonArray) get plain
        /// values, or null when the JSON has another shape; null or blank text gives the default.
        /// </summary>
        public static object Deserialize(string json, Type type)
        {
            return FromToken(ParseToken(json), type);
        }

        /// <summary>Turns a value (plain or typed) into the given type, through its JSON form.</summary>
        public static object Convert(object value, Type type)
        {
            if (value == null)
            {
                return Default(type);
            }
            if (type.IsInstanceOfType(value) && IsLoose(type))
            {
                return value;
            }
            return FromToken(JToken.Parse(Serialize(value), new JsonLoadSettings()), type);
        }

        public static T Convert<T>(object value)
        {
            return (T) Convert(value, typeof(T));
        }

        /// <summary>A deep copy made by writing the value and reading it back.</summary>
        public static T Copy<T>(T value)
        {
            if (value == null)
            {
                return default(T);
            }
            return (T) Deserialize(Serialize(value), value.GetType());
        }

        private static object FromToken(JToken token, Type type)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return Default(type);
            }
            if (IsLoose(type))
            {
                object plain = ToPlain(token);
                return type.IsInstanceOfType(plain) ? plain : null;
            }
            return token.ToObject(type, _serializer);
        }

        private static bool IsLoose(Type type)
        {
            return type == typeof(object) || type == typeof(JsonObject) || type == typeof(JsonArray);
        }

        private static object Default(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        private static JToken ParseToken(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            using (var reader = new JsonTextReader(new StringReader(json)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                JToken token = JToken.ReadFrom(reader);
                if (reader.Read() && reader.TokenType != JsonToken.Comment)
                {
                    throw new JsonReaderException("Invalid JSON string: text after the value");
                }
                return token;
            }
        }

        /// <summary>A parsed token as plain values: objects and arrays as JsonObject and JsonArray.</summary>
        public static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var obj = new JsonObject();
                    foreach (JProperty property in ((JObject) token).Properties())
                    {
                        obj[property.Name] = ToPlain(property.Value);
                    }
                    return obj;
                case JTokenType.Array:
                    var arr = new JsonArray();
                    foreach (JToken item in (JArray) token)
                    {
                        arr.Add(ToPlain(item));
                    }
                    return arr;
                case JTokenType.Integer:
                    object integer = ((JValue) token).Value;
                    return integer is System.Numerics.BigInteger ? (object) (double) (System.Numerics.BigInteger) integer : System.Convert.ToInt64(integer);
                case JTokenType.Float:
                    return System.Convert.ToDouble(((JValue) token).Value);
                case JTokenType.Boolean:
                    return (bool) token;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    object value = ((JValue) token).Value;
                    return value == null ? null : System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>Members typed object, JsonObject or JsonArray are read as plain values.</summary>
        private sealed class PlainValueConverter : JsonConverter
        {
            public override bool CanWrite
            {
                get { return false; }
            }

            public override bool CanConvert(Type objectType)
            {
                return IsLoose(objectType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                object plain = ToPlain(token);
                return objectType.IsInstanceOfType(plain) ? plain : null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
