// Stand-in for the PlayFab SDK's PlayFab.Json.PlayFabSimpleJson: JSON text to and from plain values
// (JsonObject, JsonArray, string, long, double, bool) or typed objects by their public members.
using System;
using Stubs.PlayFab;

namespace PlayFab.Json
{
    public static class PlayFabSimpleJson
    {
        public static string SerializeObject(object json)
        {
            return PlainJson.Serialize(json);
        }

        /// <summary>Plain values: a JsonObject, JsonArray, string, long, double, bool or null.</summary>
        public static object DeserializeObject(string json)
        {
            return PlainJson.Parse(json);
        }

        public static object DeserializeObject(string json, Type type)
        {
            return PlainJson.Deserialize(json, type);
        }

        public static T DeserializeObject<T>(string json)
        {
            return (T) PlainJson.Deserialize(json, typeof(T));
        }
    }
}
