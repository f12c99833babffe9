// Stand-in for the MiniJSON decoder, over Newtonsoft.Json: objects as Hashtable, arrays as ArrayList.
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class MiniJSON
{
	/// <summary>Integers come back as long, other numbers as double; bad or empty text gives null.</summary>
	public static object JsonDecode(string json) {
		if (string.IsNullOrEmpty(json)) return null;
		try {
			using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
				return ToObject(JToken.ReadFrom(reader));
		} catch (JsonException) {
			return null;
		}
	}

	static object ToObject(JToken token) {
		switch (token.Type) {
		case JTokenType.Object:
			var table = new Hashtable();
			foreach (var p in (JObject)token) table[p.Key] = ToObject(p.Value);
			return table;
		case JTokenType.Array:
			var list = new ArrayList();
			foreach (var item in token) list.Add(ToObject(item));
			return list;
		case JTokenType.Float:
			return token.Value<double>();
		default:
			return ((JValue)token).Value;
		}
	}
}
