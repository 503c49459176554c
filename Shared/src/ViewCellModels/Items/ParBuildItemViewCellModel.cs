using Shared.Ordering.Elements;

namespace Shared.ViewCellModels.Items
{
	/// <summary>
	/// Item row for par-build orders. Counting on hand clears a typed-over quantity, so the order
	/// quantity follows the shortfall below PAR again.
	/// </summary>
	public class ParBuildItemViewCellModel : ParItemViewCellModel
	{
		public ParBuildItemViewCellModel(Item item, Delegates.Delegates.OnItemTileActionClickedHandler flagClicked) : base(item, flagClicked)
		{
		}

		protected override void applyQuantities()
		{
			Item.OverrideApplied = false;
			base.applyQuantities();
		}
	}

	/// <summary>
	/// The par-build row shown on the detail screen. Swiping does not delete here.
	/// </summary>
	public class ParBuildItemViewDetailModel : ParBuildItemViewCellModel
	{
		public ParBuildItemViewDetailModel(Item item, Delegates.Delegates.OnItemTileActionClickedHandler flagClicked) : base(item, flagClicked)
		{
			AllowRightSwipe = false;
		}
	}
}
