/*
 * Bulk helpers for ObservableCollection built from single Add and Remove calls, so listeners get
 * one change event per item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Shared.Extensions
{
	public static class ObservableCollectionExtensions
	{
		public static void AddRange<T>(this ObservableCollection<T> list, IEnumerable<T> items)
		{
			foreach (T item in items)
			{
				list.Add(item);
			}
		}

		public static void ReplaceAll<T>(this ObservableCollection<T> list, IEnumerable<T> items)
		{
			// Clear raises one reset notification before the items are added one by one.
			list.Clear();
			foreach (T item in items)
			{
				list.Add(item);
			}
		}

		public static int RemoveAll<T>(this ObservableCollection<T> list, Func<T, bool> condition)
		{
			// Matches are copied first so the collection is not changed while Where enumerates it.
			// The return value is the number of matches.
			List<T> matches = list.Where(condition).ToList();
			foreach (T item in matches)
			{
				list.Remove(item);
			}
			return matches.Count;
		}

		public static List<T> FindAll<T>(this ObservableCollection<T> list, Func<T, bool> condition)
		{
			return list.Where(condition).ToList();
		}
	}
}
