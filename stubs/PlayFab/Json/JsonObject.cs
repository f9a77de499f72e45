// Stand-in for the PlayFab SDK's PlayFab.Json.JsonObject: a JSON object read into a dictionary of
// plain values (string, long, double, bool, null, JsonObject, JsonArray). ToString gives the JSON.
using System.Collections.Generic;

namespace PlayFab.Json
{
    public class JsonObject : Dictionary<string, object>
    {
        public JsonObject()
        {
        }

        public JsonObject(IDictionary<string, object> values) : base(values)
        {
        }

        /// <summary>The object as JSON text, as the SDK's simple JSON writes it.</summary>
        public override string ToString()
        {
            return PlayFabSimpleJson.SerializeObject(this);
        }
    }
}
