using Shared.Ordering.Elements.Enums;

namespace Shared.Ordering.Elements.Helpers
{
    /// <summary>
    /// Compares a received quantity with the quantity expected on the item's details.
    /// </summary>
    public class ReceivingItemHelper
    {
        public ReceivingStatus GetStatus(Item item)
        {
            if (item.Deleted) return ReceivingStatus.DELETED;
            if (item.Details == null) return ReceivingStatus.UNKNOWN;
            if (item.Qty <= 0) return ReceivingStatus.NONE;
            if (item.Qty < item.Details.CheckInQty) return ReceivingStatus.UNDER;
            if (item.Qty > item.Details.CheckInQty) return ReceivingStatus.OVER;
            return ReceivingStatus.EXACT;
        }
    }
}
