// Stand-in for the Boomlagoon JSON library, written over Newtonsoft.Json; not the real Boomlagoon.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Boomlagoon.JSON
{
	public class JSONObject
	{
		readonly JObject obj;

		public JSONObject () { obj = new JObject(); }
		JSONObject (JObject o) { obj = o; }

		public void Add (string key, string value) { obj[key] = value; }
		public void Add (string key, JSONObject value) { obj[key] = value.obj.DeepClone(); }

		// Empty when the key is absent.
		public string GetString (string key)
		{
			JToken t = obj[key];
			if (t == null || t.Type == JTokenType.Null) return string.Empty;
			return t.Type == JTokenType.String ? (string)t : t.ToString(Formatting.None);
		}

		public override string ToString () { return obj.ToString(Formatting.None); }

		// Null when the text is not a JSON object.
		public static JSONObject Parse (string jsonString)
		{
			try { return new JSONObject(JObject.Parse(jsonString)); }
			catch (JsonException) { return null; }
			catch (System.ArgumentNullException) { return null; }
		}
	}
}
