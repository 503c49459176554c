using System.Collections.Generic;
using System.Linq;
using Shared.Converters;

namespace Shared.WebApi.Objects
{
	/// <summary>
	/// Named settings of a browse catalogue, such as "MAX ITEMS" or "DEFAULT SORT".
	/// </summary>
	public class ItemBrowseParameters
	{
		public List<ItemBrowseParameter> Collection { get; set; } = new List<ItemBrowseParameter>();

		/// <summary>
		/// The value of the first parameter with this key (ignoring case), or "" when there is none.
		/// </summary>
		public string GetParameterValue(string key)
		{
			return Collection.FirstOrDefault(x => string.Equals(x.Key, key, System.StringComparison.OrdinalIgnoreCase))?.Value ?? "";
		}

		/// <summary>
		/// The value as a whole number; 0 when missing or not a number.
		/// </summary>
		public int GetParameterIntValue(string key)
		{
			return GetParameterValue(key).ToInt32();
		}
	}
}
