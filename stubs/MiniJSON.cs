// Stand-in for MiniJSON: objects come back as Dictionary<string, object>, arrays as List<object>; System.Text.Json does the work.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static string Serialize(object value) => JsonSerializer.Serialize(value);

        /// <summary>
        /// A null string throws ArgumentNullException here, while MiniJSON returns null.
        /// </summary>
        public static object Deserialize(string json)
        {
            using (var document = JsonDocument.Parse(json))
                return Convert(document.RootElement);
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out var l) ? l : (object)e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
