using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Helpers;

namespace Shared.ViewCellModels.Items
{
	public class ReceiveItemViewCellModel : ItemViewCellModel
	{
		#region Properties
		public override WatermarkHelperV2 Watermark
		{
			get
			{
				// Receiving rows show how the received quantity compares with the expected one.
				if (watermark == null)
				{
					watermark = new ReceivingWatermarkHelperV2(Item);
				}

				return watermark;
			}
		}
		#endregion

		public ReceiveItemViewCellModel(Item item, Delegates.Delegates.OnItemTileActionClickedHandler flagClicked) : base(item, flagClicked)
		{
		}
	}
}
