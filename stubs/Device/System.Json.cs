// Part of the stand-in device: the System.Json members the app calls (Parse, the indexer and the
// string conversion), over System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace System.Json
{
    public class JsonValue
    {
        readonly JsonElement element;

        JsonValue(JsonElement element)
        {
            this.element = element;
        }

        public static JsonValue Parse(string jsonString)
        {
            using (var document = JsonDocument.Parse(jsonString))
            {
                return new JsonValue(document.RootElement.Clone());
            }
        }

        /// <summary>
        /// An object's member; a missing one throws, as in System.Json.
        /// </summary>
        public JsonValue this[string key]
        {
            get
            {
                if (element.ValueKind != JsonValueKind.Object)
                {
                    throw new InvalidOperationException("The value is not a JSON object.");
                }
                JsonElement member;
                if (!element.TryGetProperty(key, out member))
                {
                    throw new KeyNotFoundException("The given key '" + key + "' was not present in the dictionary.");
                }
                return new JsonValue(member);
            }
        }

        public static explicit operator string(JsonValue value)
        {
            if (value == null || value.element.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            return value.element.ValueKind == JsonValueKind.String ? value.element.GetString() : value.element.GetRawText();
        }

        /// <summary>
        /// The value as JSON text (a string keeps its quotes).
        /// </summary>
        public override string ToString()
        {
            return element.GetRawText();
        }
    }
}
