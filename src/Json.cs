using System.Collections.Generic;
using System.IO;
using JsonWorkaround;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reads and writes JSON text as the JsonWorkaround types: objects become JsonObject, arrays
/// JsonArray, numbers long or double.
/// </summary>
public static class Json
{
	public static string Encode(object value)
	{
		return JsonConvert.SerializeObject(value);
	}

	/// <summary>
	/// Throws on text that is not JSON; a top-level value that is neither object nor array gives
	/// null.
	/// </summary>
	public static IJsonResult Decode(string text)
	{
		using (JsonTextReader reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
		{
			return Convert(JToken.ReadFrom(reader)) as IJsonResult;
		}
	}

	private static object Convert(JToken token)
	{
		switch (token.Type)
		{
			case JTokenType.Object:
				JsonObject obj = new JsonObject();
				foreach (KeyValuePair<string, JToken> property in (JObject)token)
				{
					obj[property.Key] = Convert(property.Value);
				}
				return obj;
			case JTokenType.Array:
				JsonArray array = new JsonArray();
				foreach (JToken item in (JArray)token)
				{
					array.Add(Convert(item));
				}
				return array;
			case JTokenType.Integer:
				return token.Value<long>();
			case JTokenType.Float:
				return token.Value<double>();
			case JTokenType.Boolean:
				return token.Value<bool>();
			case JTokenType.Null:
			case JTokenType.Undefined:
				return null;
			default:
				return ((JValue)token).Value.ToString();
		}
	}
}
