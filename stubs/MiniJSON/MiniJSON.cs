// Stand-in for the MiniJSON JSONObject reader (the server's answers): Parse gives a JSON object
// read by key, or null when the text is not a JSON object. The parsing is done by System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace MiniJSON
{
    public class JSONObject
    {
        JsonObject obj;

        JSONObject(JsonObject obj)
        {
            this.obj = obj;
        }

        public static JSONObject Parse(string text)
        {
            try
            {
                var obj = JsonNode.Parse(text) as JsonObject;
                return obj == null ? null : new JSONObject(obj);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public bool ContainsKey(string key)
        {
            return obj.ContainsKey(key);
        }

        // Strings as they are, numbers and booleans as their JSON text; null when missing.
        public string GetString(string key)
        {
            var value = obj[key] as JsonValue;
            if (value == null) return null;
            if (value.GetValueKind() == JsonValueKind.String) return value.GetValue<string>();
            return value.ToJsonString();
        }

        public int GetInt(string key)
        {
            double result;
            return double.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? (int)result : 0;
        }

        public bool GetBoolean(string key)
        {
            var text = GetString(key);
            return text == "true" || text == "1";
        }

        public JSONObject GetObject(string key)
        {
            var value = obj[key] as JsonObject;
            return value == null ? null : new JSONObject(value);
        }

        // The objects of an array; empty when missing.
        public List<JSONObject> GetArray(string key)
        {
            var list = new List<JSONObject>();
            var array = obj[key] as JsonArray;
            if (array != null)
                foreach (var item in array)
                    if (item is JsonObject) list.Add(new JSONObject((JsonObject)item));
            return list;
        }
    }
}
