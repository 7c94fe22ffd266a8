// Stand-in for the SimpleJSON parser: JSON.Parse gives a JSONNode tree read by key. The parsing
// is done by System.Text.Json. A missing key (or a JSON null) gives a node that equals null,
// whose Value is "" and whose numbers are 0.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            return new JSONNode(JsonNode.Parse(text, null, options));
        }
    }

    public class JSONNode
    {
        JsonNode node;

        public JSONNode(JsonNode node)
        {
            this.node = node;
        }

        public JSONNode this[string key]
        {
            get
            {
                JsonNode child = null;
                if (node is JsonObject obj) obj.TryGetPropertyValue(key, out child);
                return new JSONNode(child);
            }
        }

        // The values of an object, or the elements of an array.
        public IEnumerable<JSONNode> Children
        {
            get
            {
                if (node is JsonObject obj)
                {
                    foreach (var pair in obj) yield return new JSONNode(pair.Value);
                }
                else if (node is JsonArray array)
                {
                    foreach (var item in array) yield return new JSONNode(item);
                }
            }
        }

        public string Value
        {
            get
            {
                if (node is JsonValue jsonValue)
                {
                    if (jsonValue.GetValueKind() == JsonValueKind.String) return jsonValue.GetValue<string>();
                    return jsonValue.ToJsonString();
                }
                return "";
            }
        }

        public int AsInt
        {
            get { return (int)AsDouble; }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
        }

        double AsDouble
        {
            get
            {
                double result;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
            }
        }

        bool IsMissing
        {
            get { return node == null; }
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null) return a is null || a.IsMissing;
            if (a is null) return b is JSONNode other && other.IsMissing;
            // Each indexer read wraps the child anew, so two reads of the same present key give
            // unequal nodes here, while SimpleJSON returns its stored child and they compare
            // equal.
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
