using System.Collections.Generic;
using System.Linq;
using Shared.Commands;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.ViewModels.Options.Base;
using Xamarin.Forms;

namespace Shared.ViewModels.Options
{
    /// <summary>
    /// Lists the item's quantity breaks, lowest quantity first. Tapping one orders that quantity
    /// and closes the page.
    /// </summary>
    public class QuantityBreakViewModel : BaseOptionViewModel
    {
        public override string Description => "QUANTITY BREAKS";

        /// <summary>
        /// One row per break: Abbrev holds the quantity and Description shows it with its price,
        /// for example "12 @ $3.50".
        /// </summary>
        public List<OptionItem> Items { get; set; }
        public TapCommand OptionItemTapped { get; set; }

        public QuantityBreakViewModel(INavigation navigation, Item item)
            : base(navigation, item, null, false, true)
        {
            Items = item.Details.QuantityBreakList.OrderBy(x => x.Qty)
                .Select(x => new OptionItem() { Abbrev = x.Qty.ToString(), Description = x.Qty + " @ " + x.FormattedPrice })
                .ToList();

            OptionItemTapped = new TapCommand(optionItemTappedMethod);
        }

        void optionItemTappedMethod(object obj)
        {
            item.Deleted = false;
            item.Qty = int.Parse((obj as OptionItem).Abbrev);

            if (EnableSaving)
                item.Save(true);

            okayMethod();
        }
    }
}
