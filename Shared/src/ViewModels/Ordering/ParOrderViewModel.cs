/*
 * Order list screen for par orders. A scanned item is counted either per unit of measure or as a
 * single on-hand total, depending on the order's UOMSensitiveScanning parameter.
 */
using Shared.Ordering.Headers;
using Shared;
using Shared.Controls.ItemTiles;
using Shared.Ordering.Elements;
using Shared.ViewCellModels.Items;
using Shared.Helpers.Barcodes;
using Xamarin.Forms;

namespace Shared.ViewModels.Ordering
{
    public class ParOrderViewModel : OrderViewModel
    {

        public ParOrderViewModel(INavigation navigation, Order order) : base(navigation, order)
        {
        }

        protected override void incrementItemQuantity(Item item, ItemViewCellModel viewCellModel, string scannedvalue)
        {
            // In unit-sensitive mode the scanned code chooses the unit. A UPC-E0 code is first
            // expanded with Barcode.ExpandUPCE0 and then compared with Details.UPC1.
            if (order.ParameterReader.UOMSensitiveScanning)
            {
                if (Barcode.IsUPCE0(scannedvalue)) scannedvalue = Barcode.ExpandUPCE0(scannedvalue);
                // A match with UPC1 counts the first unit. Any other code, or an item without
                // Details, counts the second unit. A negative count restarts at 0 before the
                // increment.
                if (item.Details != null && scannedvalue == item.Details.UPC1)
                {
                    if (item.UOM1OnHand < 0) item.UOM1OnHand = 0;
                    item.UOM1OnHand = item.UOM1OnHand + 1;
                }
                else
                {
                    if (item.UOM2OnHand < 0) item.UOM2OnHand = 0;
                    item.UOM2OnHand = item.UOM2OnHand + 1;
                }

                // Only a CustomItemViewCellModel is told to refresh; Qty is not recomputed in this
                // branch.
                if (viewCellModel is CustomItemViewCellModel)
                {
                    ((CustomItemViewCellModel)viewCellModel).UpdateQuantities();
                }
            } else
            {
                // Example: PAR 6 and QtyOnHand -1 give on-hand 1 and Qty 5.
                if (item.QtyOnHand < 0) item.QtyOnHand = 0;
                item.QtyOnHand = item.QtyOnHand + 1;

                double qty = item.PAR - item.QtyOnHand;
                if (qty < 0) qty = 0;
                item.Qty = qty;
            }

        }
    }
}
