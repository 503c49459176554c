using System.Collections.Generic;
using Shared.Ordering.Elements.Auxiliary;

namespace Shared.WebApi.Objects
{
	/// <summary>
	/// An item catalogue to browse, with its parameters and the filters and sorts offered on it.
	/// </summary>
	public class BrowsableItems
	{
		public List<ItemDetail> Items { get; set; } = new List<ItemDetail>();
		public ItemBrowseParameters Parameters { get; set; } = new ItemBrowseParameters();
		public ItemBrowseFilters Filters { get; set; } = new ItemBrowseFilters();
		public ItemBrowseSorts Sorts { get; set; } = new ItemBrowseSorts();
	}
}
