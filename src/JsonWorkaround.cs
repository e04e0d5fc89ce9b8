using System;
using System.Collections.Generic;
using System.Globalization;
using JsonWorkaround.Extensions;

namespace JsonWorkaround
{
	/// <summary>
	/// A parsed server reply: an object or an array.
	/// </summary>
	public interface IJsonResult
	{
		/// <summary>
		/// The reply as an object; null when it is an array.
		/// </summary>
		JsonObject ToObject();

		/// <summary>
		/// The reply as an array; null when it is an object.
		/// </summary>
		JsonArray ToArray();
	}

	/// <summary>
	/// The parameters of one request, in the order they were added.
	/// </summary>
	public class JsonTable : Dictionary<string, object>
	{
	}

	/// <summary>
	/// A JSON object. Numbers arrive as long or double and strings as string; the typed getters
	/// convert between them and give null for a missing key or a value that does not convert.
	/// </summary>
	public class JsonObject : Dictionary<string, object>, IJsonResult
	{
		public JsonObject ToObject()
		{
			return this;
		}

		public JsonArray ToArray()
		{
			return null;
		}

		private object Get(string key)
		{
			object value;
			return TryGetValue(key, out value) ? value : null;
		}

		public string GetString(string key)
		{
			return Get(key).ToJsonString();
		}

		public int? GetInt(string key)
		{
			return Get(key).ToNullableInt();
		}

		public double? GetDouble(string key)
		{
			return Get(key).ToNullableDouble();
		}

		public float? GetFloat(string key)
		{
			double? value = Get(key).ToNullableDouble();
			return value.HasValue ? (float)value.Value : (float?)null;
		}

		public bool? GetBool(string key)
		{
			return Get(key).ToNullableBool();
		}

		public JsonObject GetObject(string key)
		{
			return Get(key) as JsonObject;
		}

		public JsonArray GetArray(string key)
		{
			return Get(key) as JsonArray;
		}
	}

	/// <summary>
	/// A JSON array, with the same typed getters as JsonObject by index.
	/// </summary>
	public class JsonArray : List<object>, IJsonResult
	{
		public JsonObject ToObject()
		{
			return null;
		}

		public JsonArray ToArray()
		{
			return this;
		}

		private object Get(int index)
		{
			return index >= 0 && index < Count ? this[index] : null;
		}

		public string GetString(int index)
		{
			return Get(index).ToJsonString();
		}

		public int? GetInt(int index)
		{
			return Get(index).ToNullableInt();
		}

		public double? GetDouble(int index)
		{
			return Get(index).ToNullableDouble();
		}

		public bool? GetBool(int index)
		{
			return Get(index).ToNullableBool();
		}

		public JsonObject GetObject(int index)
		{
			return Get(index) as JsonObject;
		}

		public JsonArray GetArray(int index)
		{
			return Get(index) as JsonArray;
		}
	}
}

namespace JsonWorkaround.Extensions
{
	/// <summary>
	/// Conversions of parsed JSON values. The server sends numbers either as numbers or as
	/// strings, so both are read.
	/// </summary>
	public static class JsonValueExtensions
	{
		public static string ToJsonString(this object value)
		{
			if (value == null)
			{
				return null;
			}
			if (value is bool)
			{
				return (bool)value ? "true" : "false";
			}
			IFormattable formattable = value as IFormattable;
			return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
		}

		public static double? ToNullableDouble(this object value)
		{
			if (value is long || value is int || value is double || value is float || value is decimal)
			{
				return Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			if (value is bool)
			{
				return (bool)value ? 1 : 0;
			}
			double parsed;
			string text = value as string;
			if (text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
			{
				return parsed;
			}
			return null;
		}

		public static long? ToNullableLong(this object value)
		{
			long parsed;
			string text = value as string;
			if (text != null && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
			{
				return parsed;
			}
			double? number = value.ToNullableDouble();
			return number.HasValue ? (long)number.Value : (long?)null;
		}

		public static int? ToNullableInt(this object value)
		{
			long? number = value.ToNullableLong();
			return number.HasValue ? (int)number.Value : (int?)null;
		}

		public static bool? ToNullableBool(this object value)
		{
			if (value is bool)
			{
				return (bool)value;
			}
			string text = value as string;
			if (text != null && (text == "true" || text == "false"))
			{
				return text == "true";
			}
			double? number = value.ToNullableDouble();
			return number.HasValue ? number.Value != 0 : (bool?)null;
		}
	}
}
