// Stand-in for the SimpleJSON parser: JSON.Parse and JSONNode (key/index lookup, Count, Value, JSON text), parsed by System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>Empty text gives a missing node; malformed text throws JsonException.</summary>
        public static JSONNode Parse(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return new JSONNode(default);
            using (JsonDocument doc = JsonDocument.Parse(json))
                return new JSONNode(doc.RootElement.Clone());
        }
    }

    /// <summary>A value of a parsed document. A missing key or index gives a node with no value:
    /// Value "", ToString "", Count 0, and its own lookups missing too.</summary>
    public class JSONNode
    {
        readonly JsonElement element;

        internal JSONNode(JsonElement element) { this.element = element; }

        public JSONNode this[string key] =>
            element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out JsonElement e) ? new JSONNode(e) : new JSONNode(default);

        public JSONNode this[int index] =>
            element.ValueKind == JsonValueKind.Array && index >= 0 && index < element.GetArrayLength() ? new JSONNode(element[index]) : new JSONNode(default);

        public int Count
        {
            get
            {
                if (element.ValueKind == JsonValueKind.Array) return element.GetArrayLength();
                int n = 0;
                if (element.ValueKind == JsonValueKind.Object) foreach (JsonProperty p in element.EnumerateObject()) n++;
                return n;
            }
        }

        /// <summary>A string's text, a number's or boolean's literal; "" for null, objects, arrays and missing nodes.</summary>
        public string Value
        {
            get
            {
                switch (element.ValueKind)
                {
                    case JsonValueKind.String: return element.GetString();
                    case JsonValueKind.Number:
                    case JsonValueKind.True:
                    case JsonValueKind.False: return element.GetRawText();
                    default: return "";
                }
            }
        }

        /// <summary>The node's JSON text (a string keeps its quotes); "" for a missing node.</summary>
        public override string ToString() => element.ValueKind == JsonValueKind.Undefined ? "" : element.GetRawText();
    }
}
