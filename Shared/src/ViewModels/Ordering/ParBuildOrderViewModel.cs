/*
 * Order list screen for par-build orders. It changes only how a scanned item is counted and leaves
 * initialization and everything else to OrderViewModel.
 */
using Shared.Ordering.Headers;
using Shared;
using Shared.Controls.ItemTiles;
using Shared.Ordering.Elements;
using Shared.Helpers.Barcodes;
using Shared.ViewCellModels.Items;


namespace Shared.ViewModels.Ordering
{
    public class ParBuildOrderViewModel : OrderViewModel
    {

        public ParBuildOrderViewModel(Xamarin.Forms.INavigation navigation, Order order) : base(navigation, order)
        {
        }

        protected override void performAdditionalInitialization(Item item)
        {
            base.performAdditionalInitialization(item);
        }

        /// <summary>
        /// Each scan adds one to the on-hand count, first treating a negative count as 0. It then
        /// sets Qty to PAR minus on-hand, floored at 0. Example: PAR 10 with QtyOnHand -1 gives
        /// on-hand 1 and Qty 9.
        /// </summary>
        protected override void incrementItemQuantity(Item item, ItemViewCellModel itemViewCellModel, string scannedvalue)
        {
            if (item.QtyOnHand < 0) item.QtyOnHand = 0;
            item.QtyOnHand = item.QtyOnHand + 1;

            double qty = item.PAR - item.QtyOnHand;
            if (qty < 0) qty = 0;
            item.Qty = qty;
        }
    }
}
