using Shared.Ordering.Elements;

namespace Shared.ViewCellModels.Items
{
	/// <summary>
	/// Two-unit row for par orders: the unit counts are combined into QtyOnHand and the order
	/// quantity becomes the shortfall below the item's ParQty.
	/// </summary>
	public class ParItemMultipleViewCellModel : MultipleQtyViewCellModel
	{
		public ParItemMultipleViewCellModel(Item item, Delegates.Delegates.OnItemTileActionClickedHandler flagClicked) : base(item, flagClicked)
		{
		}

		/// <summary>
		/// For example, ParQty 24 with 10 on hand after combining gives an order quantity of 14.
		/// </summary>
		protected override void applyQuantities()
		{
			Item.OverrideApplied = false;
			Item.ApplyOnHandQuantities();
			Item.Qty = Item.Details.ParQty - Item.QtyOnHand;
			if (Item.Qty < 0) Item.Qty = 0;
		}
	}

	/// <summary>
	/// The two-unit par row shown on the detail screen. Swiping does not delete here.
	/// </summary>
	public class ParItemMultipleViewDetailModel : ParItemMultipleViewCellModel
	{
		public ParItemMultipleViewDetailModel(Item item, Delegates.Delegates.OnItemTileActionClickedHandler flagClicked) : base(item, flagClicked)
		{
			AllowRightSwipe = false;
		}
	}
}
