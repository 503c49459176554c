/*
 * A key and value pair, made either empty or from an offline row whose "key" and "value" entries
 * are converted with Change.ToString.
 */
using System.Collections.Generic;
using Shared.Converters;

namespace Shared.WebApi.Objects
{
	public class ItemBrowseParameter
	{
		public ItemBrowseParameter()
		{
		}

		/// <summary>
		/// Reads an offline "offlineparamid" row.
		/// </summary>
		public ItemBrowseParameter(Dictionary<string, object> row)
		{
			Key = Change.ToString(row, "key");
			Value = Change.ToString(row, "value");
		}

		public string Key { get; set; }
		public string Value { get; set; }
	}
}
