using System;
using Shared.ViewCellModels;
using Shared.ViewCellModels.Items;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.Controls;
using Shared.Ordering.Elements;
using Shared.Helpers.Items;
using Xamarin.Forms;
using Shared.Sorters;
using Shared.Ordering.Main.Submodels;
using Shared.Helpers.Barcodes;
using Shared.Helpers.Files;
using Shared.Services;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Helpers;
using Shared.Dialogs;
using Shared.Views.Options;
using Shared.Utility;
using Shared.Extensions;
using Shared.Ordering.SecondaryLookups;
using Shared.Console;
using Shared.Ordering.Main.Interfaces;
using Shared.Mobile.Helpers.Printing;
using Shared.Setup;
using Shared.Helpers.Messaging;
using Shared.Mobile.Popups;
using Shared.Views.Output.Module;
using Shared.Commands;
using Shared.Services.Interfaces;
using Shared.Views.Security;
using Shared.Ordering.InternalLookups;
using Shared.Views.Panels;
using Shared.Utility.Timing;
using Shared.Sorters.Ordering;
using Shared.Views.Setup;
using Shared.Ordering.Popups;
using Shared.View.Setup;
using Shared.Popups;
using Shared.Console.Helpers;
using Shared.Ordering.Sequencing.Descriptors.Interfaces;
using Shared.Ordering.Map;
using Shared.Console.Render;
using Shared.Ordering.Auxiliary.Evaluation;
using Shared.Ordering.Sequencing.Descriptors;
using Shared.Views.Popup;
using Shared.ViewCellModels.Options;
using Shared.Ordering.Elements.Sequencing;
using Shared.Ordering.Lookup;
using Shared.Ordering.Factories;
using Shared.Views.Options.Interfaces;
using Shared.Controls.Panels.Submodels;
using Shared.Popups.Arguments;
using Shared.ViewModels.Base;

namespace Shared.ViewModels.Ordering
{
    /// <summary>
    /// Order screen where scanning raises an item's unit counts instead of its order quantity.
    /// </summary>
    public class MultipleQtyOrderViewModel : OrderViewModel
    {
        public MultipleQtyOrderViewModel(INavigation navigation, Order order) : base(navigation, order) { }

        protected override void incrementItemQuantity(Item item, ItemViewCellModel viewCellModel, string scannedvalue)
        {
            if (item.Details == null)
                return;
                        
            // Only suppliers whose code starts with "9110" tell the two units apart by barcode. A
            // scan that matches UPC1 raises UOM1, and any other scan raises UOM2.
            if(this.settings.User.SupplierCode.StartsWith("9110"))
            {
                // UPC-E0 (upca doesn't have the 0 as the first character)
                if (Barcode.IsUPCE0(scannedvalue))
                    scannedvalue = Barcode.ExpandUPCE0(scannedvalue);

                // UPCA
                if(scannedvalue == item.Details.UPC1)
                {
                    // A negative count is reset to 0 before the increment, so the first scan
                    // always gives 1.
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

        protected override ItemViewCellModel createItemViewCellModel(Item item)
        {
            return base.createItemViewCellModel(item);
        }
		/// <summary>
		/// Items created from a scanned value are marked touched straight away.
		/// </summary>
		protected override ItemViewCellModel instantiateItem(string value)
		{
			var viewCellModel = base.instantiateItem(value);
			viewCellModel.Item.Touched = true;
			return viewCellModel;
		}
    }
}
