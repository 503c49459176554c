/*
 * Wraps a list of item-browse sorts; Collection starts as an empty list.
 */
using System.Collections.Generic;

namespace Shared.WebApi.Objects
{
	public class ItemBrowseSorts
	{
		public List<ItemBrowseSort> Collection { get; set; } = new List<ItemBrowseSort>();
	}
}
