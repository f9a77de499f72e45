// Stand-in for the PlayFab SDK's PlayFab.Json.JsonArray: a JSON array read into a list of plain
// values (string, long, double, bool, null, JsonObject, JsonArray). ToString gives the JSON.
using System.Collections.Generic;

namespace PlayFab.Json
{
    public class JsonArray : List<object>
    {
        public JsonArray()
        {
        }

        public JsonArray(IEnumerable<object> values) : base(values)
        {
        }

        /// <summary>The array as JSON text, as the SDK's simple JSON writes it.</summary>
        public override string ToString()
        {
            return PlayFabSimpleJson.SerializeObject(this);
        }
    }
}
