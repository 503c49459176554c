/*
 * Order list screen for two-unit par orders. It overrides only how a scan is counted and otherwise
 * defers to OrderViewModel.
 */
using Shared.Ordering.Headers;
using Shared;
using Shared.Controls.ItemTiles;
using Shared.Ordering.Elements;
using Shared.ViewCellModels.Items;
using Xamarin.Forms;

namespace Shared.ViewModels.Ordering
{
    public class ParMultipleOrderViewModel : OrderViewModel
    {

        public ParMultipleOrderViewModel(Xamarin.Forms.INavigation navigation, Order order) : base(navigation, order)
        {
        }

        /// <summary>
        /// A scan always counts one item of the second unit, after resetting a negative count to 0.
        /// After ApplyOnHandQuantities, Qty becomes Details.ParQty minus QtyOnHand, floored at 0.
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
