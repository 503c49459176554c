/*
 * Extension helpers that read dictionaries without a KeyNotFoundException. A missing key gives
 * false, the default value, or a new stored value.
 */
using Shared.Converters;
using System;
using System.Collections.Generic;

namespace Shared.Extensions
{
	public static class DictionaryExtensions
	{
		public static bool GetAsBool<T, U>(this Dictionary<T, U> dic, T key)
		{
			if (!dic.ContainsKey(key)) return false;
			U value = dic[key];
			// The value's text goes through Change.ToBool, so "1" and "true" give true.
			return Change.ToBool(value?.ToString() ?? "");
		}

		public static U GetOrDefault<T, U>(this Dictionary<T, U> dic, T key)
		{
			if (dic.ContainsKey(key)) return dic[key];
			return default(U);
		}

		public static U GetOrInsertNew<T, U>(this Dictionary<T, U> dic, T key) where U : new()
		{
			if (dic.ContainsKey(key)) return dic[key];
			// The new value is stored under the key, so later calls return the same instance.
			U value = Activator.CreateInstance<U>();
			dic[key] = value;
			return value;
		}
	}
}
