/*
 * Wraps a list of item-browse filters; Collection starts as an empty list.
 */
using System.Collections.Generic;

namespace Shared.WebApi.Objects
{
	public class ItemBrowseFilters
	{
		public List<ItemBrowseFilter> Collection { get; set; } = new List<ItemBrowseFilter>();
	}
}
