using System.Collections.Generic;
using Shared.Converters;

namespace Shared.WebApi.Objects
{
	/// <summary>
	/// A browse filter: items whose Field equals Id match. Filters with a ParentId are the children
	/// of that filter; a HotAction above zero also shows it as a hot button, ordered by that value.
	/// </summary>
	public class ItemBrowseFilter
	{
		public ItemBrowseFilter()
		{
		}

		/// <summary>
		/// Reads an offline "offlinefilterid" row; that column is the filter's id.
		/// </summary>
		public ItemBrowseFilter(Dictionary<string, object> row)
		{
			Id = Change.ToString(row, "offlinefilterid");
			ParentId = Change.ToString(row, "parentid");
			Description = Change.ToString(row, "description");
			Field = Change.ToString(row, "field");
			HotAction = Change.ToInt32(row, "hotaction");
		}

		public string Id { get; set; }
		public string ParentId { get; set; }
		public string Description { get; set; }
		public string Field { get; set; }
		public int HotAction { get; set; }
	}
}
