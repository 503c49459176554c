/*
 * Adapts the order screen to items counted in two units: a scanned item gets one added to its UOM1
 * or UOM2 count, and each item instantiated from a value is marked as touched.
 */
using System;
using Shared.ViewCellModels;
using Shared.ViewCellModels.Items;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.Controls;
using Shared.Ordering.Elements;
using Shared.Helpers.Items;
using Xamarin.Forms;
using Shared.Helpers.Barcodes;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Helpers;
using Shared.Views.Options;
using Shared.Extensions;
using Shared.Setup;
using Shared.Commands;
using Shared.ViewCellModels.Options;
using Shared.Ordering.Factories;
using Shared.Views.Options.Interfaces;
using Shared.ViewModels.Base;

namespace Shared.ViewModels.Ordering
{
    public class MultipleQtyOrderViewModel : OrderViewModel
    {
        public MultipleQtyOrderViewModel(INavigation navigation, Order order) : base(navigation, order) { }

        /// <summary>
        /// Items without details are skipped. For users whose supplier code starts with "9110", a
        /// UPC-E0 scan is expanded first; a match with the item's UPC1 adds one to UOM1, and any
        /// other code adds one to UOM2. All other users always add to UOM2. A negative count is
        /// reset before adding, so -3 becomes 1. The item is then marked touched and
        /// CalculateInventoryQuantity runs.
        /// </summary>
        protected override void incrementItemQuantity(Item item, ItemViewCellModel viewCellModel, string scannedvalue)
        {
            if (item.Details == null)
                return;
                        
            if(this.settings.User.SupplierCode.StartsWith("9110"))
            {
                // UPC-E0 (upca doesn't have the 0 as the first character)
                if (Barcode.IsUPCE0(scannedvalue))
                    scannedvalue = Barcode.ExpandUPCE0(scannedvalue);

                // UPCA
                if(scannedvalue == item.Details.UPC1)
                {
                    if (item.UOM1OnHand < 0)
                        item.UOM1OnHand = 0;

                    item.UOM1OnHand++;
                }
                else
                {
                    if (item.UOM2OnHand < 0)
                        item.UOM2OnHand = 0;

                    item.UOM2OnHand++;
                }

            }
            else
            {
                if (item.UOM2OnHand < 0)
                    item.UOM2OnHand = 0;

                item.UOM2OnHand++;
            }

            item.Touched = true;
            item.CalculateInventoryQuantity();
        }

        /// <summary>
        /// Defers to the base class unchanged.
        /// </summary>
        protected override ItemViewCellModel createItemViewCellModel(Item item)
        {
            return base.createItemViewCellModel(item);
        }
		/// <summary>
		/// Marks each item created from a value as touched before returning its model.
		/// </summary>
		protected override ItemViewCellModel instantiateItem(string value)
		{
			var viewCellModel = base.instantiateItem(value);
			viewCellModel.Item.Touched = true;
			return viewCellModel;
		}
    }
}
