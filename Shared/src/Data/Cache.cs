/*
 * Static key-value store with one dictionary per type argument, because static fields are separate
 * for each constructed generic type.
 */
using System.Collections.Generic;

namespace Shared.Data
{
	public class Cache<T>
	{
		private static Dictionary<string, T> collection = new Dictionary<string, T>();

		/// <summary>
		/// Null objects and null or empty keys are skipped silently; an existing key is
		/// overwritten.
		/// </summary>
		public static void Add(string key, T obj)
		{
			if (obj == null) return;
			if (string.IsNullOrEmpty(key)) return;

			if (collection.ContainsKey(key)) collection.Remove(key);
			collection.Add(key, obj);
		}

		public static void Remove(string key)
		{
			if (collection.ContainsKey(key))
			{
				collection.Remove(key);
			}
		}

		public static bool Has(string key)
		{
			return collection.ContainsKey(key);
		}

		public static T Get(string key)
		{
			if (collection.ContainsKey(key)) return collection[key];
			return default(T);
		}
	}
}
