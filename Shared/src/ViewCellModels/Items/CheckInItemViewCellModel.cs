/*
 * Item cell for check-in that replaces the base watermark with a receiving watermark; all other
 * behaviour comes from ItemViewCellModel.
 */
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Helpers;

namespace Shared.ViewCellModels.Items
{
	public class CheckInItemViewCellModel : ItemViewCellModel
	{
		#region Properties
		public override WatermarkHelperV2 Watermark
		{
			get
			{
				// Built from Item on the first read and cached in the inherited field for later
				// reads.
				if (watermark == null)
				{
					watermark = new ReceivingWatermarkHelperV2(Item);
				}

				return watermark;
			}
		}
		#endregion

		public CheckInItemViewCellModel(Item item, Delegates.Delegates.OnItemTileActionClickedHandler flagClicked) : base(item, flagClicked)
		{
		}
	}

}
