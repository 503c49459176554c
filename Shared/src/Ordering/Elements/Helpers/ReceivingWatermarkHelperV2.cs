using Shared.Ordering.Elements.Enums;
using Xamarin.Forms;

namespace Shared.Ordering.Elements.Helpers
{
    /// <summary>
    /// Check-in rows: once details are known the background shows how the received quantity
    /// compares with the shipped one, in the order's check-in colours.
    /// </summary>
    public class ReceivingWatermarkHelperV2 : WatermarkHelperV2
    {
        private ReceivingItemHelper helper = new ReceivingItemHelper();

        public ReceivingWatermarkHelperV2(Item item) : base(item)
        {
        }

        public override Color BackColor
        {
            get
            {
                if (item.Details == null || !string.IsNullOrEmpty(TempBackcolor)) return base.BackColor;
                if (item.Details.CheckInQty <= 0) return reader.CheckInOffListColor;

                switch (helper.GetStatus(item))
                {
                    case ReceivingStatus.NONE: return reader.CheckInUnscannedColor;
                    case ReceivingStatus.UNDER: return reader.CheckInIncompleteColor;
                    case ReceivingStatus.EXACT: return reader.CheckInCompleteColor;
                    case ReceivingStatus.OVER: return reader.CheckInExceededColor;
                }
                return base.BackColor;
            }
        }
    }
}
