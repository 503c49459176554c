/*
 * Groups item cells under one description and data template for a grouped list; HasItem tells
 * whether a cell for a given Item is already in the group.
 */
using System.Collections.ObjectModel;
using System.Linq;

using Shared.Ordering.Elements;

namespace Shared.ViewCellModels.Items
{
	public class ItemGroupViewCellModel
	{
		#region Delegates
		#endregion
		
		#region Events
		#endregion
		
		#region Properties

		public string Description { get; set; }
		public Xamarin.Forms.DataTemplate ItemTemplate { get; set; }
		
		public ObservableCollection<ItemViewCellModel> Items { get; set; } = new ObservableCollection<ItemViewCellModel>();

		public bool HasItem(Item item)
		{
			// Matches on the cell's Item with ==; an empty collection gives false.
			return Items.Any(x => x.Item == item);
		}


		#endregion
		
		#region Methods
		#endregion
	}
}
