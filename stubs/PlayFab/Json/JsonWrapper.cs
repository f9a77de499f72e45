// Stand-in for the PlayFab SDK's PlayFab.Json.JsonWrapper: the SDK's JSON entry point, here the
// same rules as PlayFabSimpleJson.
using System;
using Stubs.PlayFab;

namespace PlayFab.Json
{
    public static class JsonWrapper
    {
        public static string SerializeObject(object json)
        {
            return PlainJson.Serialize(json);
        }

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
