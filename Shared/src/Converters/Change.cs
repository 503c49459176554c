/*
 * Converts loosely typed values to int, double, float, bool or string without throwing, mostly for
 * rows held as string-keyed dictionaries. Each type has a dictionary overload that looks up a key
 * and an object overload that parses the value's ToString text. The dictionary overloads keep a
 * missing key apart from bad text. For numbers, "3" gives 3, "abc" gives 0 and a missing key gives
 * -1.
 */
using System.Collections.Generic;

namespace Shared.Converters
{
	public static class Change
	{
		public static int ToInt32(Dictionary<string, object> dict, string key)
		{
			object obj = null;
			if (dict.TryGetValue(key, out obj))
			{
				return ToInt32(obj);
			}
			return -1;
		}

		/// <summary>
		/// Parsing uses the current culture; null or unparsable text gives 0, as does the double
		/// and float versions below.
		/// </summary>
		public static int ToInt32(this object obj)
		{
			int value = 0;
			int.TryParse(obj?.ToString() ?? "", out value);
			return value;
		}

		public static double ToDouble(Dictionary<string, object> dict, string key)
		{
			object obj = null;
			if (dict.TryGetValue(key, out obj))
			{
				return ToDouble(obj);
			}
			return -1;
		}

		public static double ToDouble(this object obj)
		{
			double value = 0;
			double.TryParse(obj?.ToString() ?? "", out value);
			return value;
		}

		public static float ToFloat(Dictionary<string, object> dict, string key)
		{
			object obj = null;
			if (dict.TryGetValue(key, out obj))
			{
				return ToFloat(obj);
			}
			return -1;
		}

		public static float ToFloat(this object obj)
		{
			float value = 0;
			float.TryParse(obj?.ToString() ?? "", out value);
			return value;
		}

		public static bool ToBool(Dictionary<string, object> dict, string key, bool defaultValue)
		{
			object obj = null;
			if (dict.TryGetValue(key, out obj))
			{
				return ToBool(obj);
			}

			return defaultValue;
		}

		public static bool ToBool(Dictionary<string, object> dict, string key)
		{
			object obj = null;
			if (dict.TryGetValue(key, out obj))
			{
				return ToBool(obj);
			}
			return false;
		}

		/// <summary>
		/// Only the exact text "1" is added to what bool.TryParse accepts, which is "true" or
		/// "false" in any case; "0", "yes" and null all give false.
		/// </summary>
		public static bool ToBool(this object obj)
		{
			bool value = false;
			if ((obj?.ToString() ?? "") == "1") obj = "true";
			bool.TryParse(obj?.ToString() ?? "", out value);
			return value;
		}

		public static string ToString(Dictionary<string, object> dict, string key)
		{
			object obj = null;
			if (dict.TryGetValue(key, out obj))
			{
				return ToString(obj);
			}
			return "";
		}

		/// <summary>
		/// Unlike the other object overloads this is not an extension method; null gives an empty
		/// string.
		/// </summary>
		public static string ToString(object obj)
		{
			return obj?.ToString() ?? "";
		}
	}
}
