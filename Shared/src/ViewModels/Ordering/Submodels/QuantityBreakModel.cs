using System.Collections.Generic;
using System.Linq;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;

namespace Shared.ViewModels.Ordering.Submodels
{
    /// <summary>
    /// Up to three quantity-break buttons for the detail screen, lowest quantity first. Each shows
    /// its quantity and price, for example "12 @ $3.50".
    /// </summary>
    public class QuantityBreakModel
    {
        List<QuantityBreak> breaks = new List<QuantityBreak>();

        public bool HasQuantityBreaks => breaks.Count > 0;

        public bool QuantityBreak1IsVisible => breaks.Count > 0;
        public bool QuantityBreak2IsVisible => breaks.Count > 1;
        public bool QuantityBreak3IsVisible => breaks.Count > 2;

        public string QuantityBreak1Text => text(0);
        public string QuantityBreak2Text => text(1);
        public string QuantityBreak3Text => text(2);

        public QuantityBreakModel(Item item)
        {
            if (item.Details != null && item.Details.QuantityBreakList != null)
                breaks = item.Details.QuantityBreakList.OrderBy(x => x.Qty).Take(3).ToList();
        }

        /// <summary>
        /// The quantity of the break at the given button index.
        /// </summary>
        public int GetQuantity(int index)
        {
            return breaks[index].Qty;
        }

        string text(int index)
        {
            if (index >= breaks.Count)
                return "";
            return breaks[index].Qty + " @ " + breaks[index].FormattedPrice;
        }
    }
}
