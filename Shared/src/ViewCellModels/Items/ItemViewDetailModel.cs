using Shared.Ordering.Elements;

namespace Shared.ViewCellModels.Items
{
	/// <summary>
	/// The plain item row shown on the detail screen. Deleting goes through the screen's menu, so
	/// swiping does not delete here.
	/// </summary>
	public class ItemViewDetailModel : ItemViewCellModel
	{
		public ItemViewDetailModel(Item item, Delegates.Delegates.OnItemTileActionClickedHandler flagClicked) : base(item, flagClicked)
		{
			AllowRightSwipe = false;
		}
	}
}
