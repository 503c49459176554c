/*
 * Order list screen for par-percent orders. It overrides only how a scan counts stock and leaves
 * the rest to OrderViewModel.
 */
using Shared.Ordering.Headers;
using Shared;
using Shared.Controls.ItemTiles;
using Shared.Ordering.Elements;
using Xamarin.Forms;
using Shared.ViewCellModels.Items;

namespace Shared.ViewModels.Ordering
{
    public class ParPercentOrderViewModel : OrderViewModel
    {

        public ParPercentOrderViewModel(Xamarin.Forms.INavigation navigation, Order order) : base(navigation, order)
        {
        }

        /// <summary>
        /// Each scan adds one item of the second unit, treating a negative count as 0. After
        /// ApplyOnHandQuantities, Qty becomes Details.ParQty minus QtyOnHand and never drops below
        /// 0. Example: ParQty 12 and QtyOnHand 4 give Qty 8.
        /// </summary>
        protected override void incrementItemQuantity(Item item, ItemViewCellModel viewCellModel, string scannedvalue)
        {
            if (item.UOM2OnHand < 0) item.UOM2OnHand = 0;
            item.UOM2OnHand = item.UOM2OnHand + 1;
            item.ApplyOnHandQuantities();
            item.Qty = item.Details.ParQty - item.QtyOnHand;

            if (item.Qty < 0) item.Qty = 0;
        }

        protected override ItemViewCellModel createItemViewCellModel(Item item)
        {
            return base.createItemViewCellModel(item);
        }

    }
}
