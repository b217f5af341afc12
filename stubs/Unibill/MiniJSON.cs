// Stand-in for Unibill's Unibill.Impl.MiniJSON: JSON text to Dictionary<string, object>, List<object>, double, string, bool
// or null (also null for text that is not JSON), read through Newtonsoft.Json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Unibill.Impl
{
	public static class MiniJSON
	{
		public static object jsonDecode(string json)
		{
			try
			{
				return Plain(JsonConvert.DeserializeObject<JToken>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }));
			}
			catch (System.Exception e) when (e is JsonException || e is System.ArgumentNullException)
			{
				return null;
			}
		}

		private static object Plain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
				case JTokenType.Array:
					return token.Select(Plain).ToList();
				case JTokenType.Integer:
				case JTokenType.Float:
					return token.Value<double>();
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)token).Value is bool ? ((JValue)token).Value : token.ToString();
			}
		}
	}
}
