// Stand-in for MiniJSON's Json: the parsing is handed on to System.Text.Json. Objects come back as
// Dictionary<string, object>, arrays as List<object>, numbers as long (or double), and text that is not
// JSON as null.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON {
	public static class Json {
		public static object Deserialize(string json) {
			if (json == null) return null;
			try {
				using (JsonDocument document = JsonDocument.Parse(json)) return Value(document.RootElement);
			} catch (JsonException) {
				return null;
			}
		}

		static object Value(JsonElement e) {
			switch (e.ValueKind) {
				case JsonValueKind.Object:
					Dictionary<string, object> o = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) o[p.Name] = Value(p.Value);
					return o;
				case JsonValueKind.Array:
					List<object> a = new List<object>();
					foreach (JsonElement v in e.EnumerateArray()) a.Add(Value(v));
					return a;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
