// Stand-in for MiniJSON (the copies shipped as Facebook.MiniJSON and ANMiniJSON): Deserialize built on System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.MiniJSON {
	public static class Json {
		// Dictionary<string,object> / List<object> / string / long / double / bool / null; null on invalid JSON.
		public static object Deserialize(string json) {
			// Numbers written in exponent form, such as 1e5, come back as a double here. So do
			// integers beyond the range of a long. MiniJSON instead reads any number without a dot
			// as a long, and gives 0 when that parse fails.
			return MiniJsonReader.Read(json);
		}
	}
}

namespace ANMiniJSON {
	public static class Json {
		public static object Deserialize(string json) {
			return Facebook.MiniJSON.MiniJsonReader.Read(json);
		}
	}
}

namespace Facebook.MiniJSON {
	static class MiniJsonReader {
		internal static object Read(string json) {
			if (json == null) return null;
			try {
				using (JsonDocument doc = JsonDocument.Parse(json)) {
					return Convert(doc.RootElement);
				}
			} catch (JsonException) {
				return null;
			}
		}

		static object Convert(JsonElement e) {
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				Dictionary<string, object> d = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
				return d;
			case JsonValueKind.Array:
				List<object> l = new List<object>();
				foreach (JsonElement x in e.EnumerateArray()) l.Add(Convert(x));
				return l;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number:
				string raw = e.GetRawText();
				long n;
				if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out n)) return n;
				return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}
	}
}
