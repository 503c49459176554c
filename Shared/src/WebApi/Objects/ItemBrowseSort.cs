using System.Collections.Generic;
using Shared.Converters;

namespace Shared.WebApi.Objects
{
	/// <summary>
	/// A browse sort on Field; a negative Direction sorts descending. A HotAction above zero also
	/// shows it as a hot button, ordered by that value.
	/// </summary>
	public class ItemBrowseSort
	{
		public ItemBrowseSort()
		{
		}

		/// <summary>
		/// Reads an offline "offlinesortid" row; that column is the sort's id.
		/// </summary>
		public ItemBrowseSort(Dictionary<string, object> row)
		{
			Id = Change.ToString(row, "offlinesortid");
			Description = Change.ToString(row, "description");
			Field = Change.ToString(row, "field");
			Direction = Change.ToInt32(row, "direction");
			HotAction = Change.ToInt32(row, "hotaction");
		}

		public string Id { get; set; }
		public string Description { get; set; }
		public string Field { get; set; }
		public int Direction { get; set; }
		public int HotAction { get; set; }
	}
}
