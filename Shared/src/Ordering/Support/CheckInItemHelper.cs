using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Enums;

namespace Shared.Ordering.Support
{
    /// <summary>
    /// Check-in status of a line: shipped lines carry a CheckInQty, anything else was scanned off
    /// the list.
    /// </summary>
    public class CheckInItemHelper
    {
        public CheckInStatus GetStatus(Item item)
        {
            if (item.Details == null) return CheckInStatus.UNKNOWN;
            if (item.Details.CheckInQty <= 0) return CheckInStatus.OFFLIST;
            if (item.Qty <= 0) return CheckInStatus.SHIPPED;
            if (item.Qty < item.Details.CheckInQty) return CheckInStatus.UNDER;
            if (item.Qty > item.Details.CheckInQty) return CheckInStatus.OVER;
            return CheckInStatus.RIGHTON;
        }
    }
}
