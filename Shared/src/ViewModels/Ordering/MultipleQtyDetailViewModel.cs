/*
 * Specializes the item detail page for items counted in two units: the keypad edits whichever of
 * UOM1 or UOM2 the tile model has selected, instead of the base class's field selection. Tapping a
 * unit on the tile selects it and opens the keypad. Each key or delete updates that count, then
 * calls CalculateInventoryQuantity on the item. Saving follows the base rule: new items at once,
 * saved items when the page disappears.
 */
using System;
using Shared.Controls;
using Shared.Controls.ItemTiles;
using Shared.Ordering.Headers;
using Shared.Ordering.Elements;
using Shared.Setup;
using Xamarin.Forms;
using Shared.ViewModels.Base;
using Shared.ViewCellModels;
using Shared.ViewModels.Ordering.Submodels;
using Shared.Ordering.Helpers;
using Shared.Commands;
using Shared.ViewCellModels.Items;
using Shared.Helpers.Barcodes;
using Shared.Controls.Panels;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Factories;
using Shared.ViewCellModels.Options;
using Shared.Views.Options.Interfaces;
using Shared.Controls.Buttons;
using Shared.Delegates;

namespace Shared.ViewModels.Ordering
{
    public class MultipleQtyDetailViewModel : DetailViewModel
    {
        /// <summary>
        /// Set in CreateItemViewModel, which the base constructor calls, so it is already assigned
        /// when this class's constructor body runs.
        /// </summary>
        MultipleQtyViewDetailModel viewCellModel;

        public override View CreateItemTile()
        {
            return new MultipleQtyTile();
        }

        public override ItemViewCellModel CreateItemViewModel(Item item)
        {
            viewCellModel = new MultipleQtyViewDetailModel(item, onActionClicked);
            viewCellModel.UOM1Increment = new Xamarin.Forms.Command(this.uom1Tapped);
            viewCellModel.UOM2Increment = new Xamarin.Forms.Command(this.uom2Tapped);

            return viewCellModel;
        }
        
        /// <summary>
        /// Starts with UOM2 selected and asks for the keypad to open; the base getter still hides
        /// the keypad on a locked, sent or temporary order.
        /// </summary>
        public MultipleQtyDetailViewModel(INavigation navigation, Order order, Item item, bool postLookupPopUp = false) : base(navigation, order, item, postLookupPopUp)
        {
            this.viewCellModel.SelectedQuantity = "uom2";
            this.QuantityKeypadVisible = true;
        }

		/// <summary>
		/// The base method is not called, so there is no automatic option popup or delayed keypad.
		/// Instead, each appearance marks the item touched, saves it and reports it.
		/// </summary>
		public override void ViewAppearing(bool firstApperance)
		{
			item.Touched = true;
			item.Save(true);
			this.OnItemModified?.Invoke(item);
		}

		/// <summary>
		/// Unit taps are ignored on a sent order. Showing the keypad re-arms isFirstQuantityTap, so
		/// the first digit replaces the chosen count.
		/// </summary>
		void uom1Tapped()
        {
            if (this.order.Sent)
                return;

            this.QuantityKeypadVisible = true;
            this.viewCellModel.SelectedQuantity = "uom1";
        }

        /// <summary>
        /// Same as uom1Tapped, but for the second unit.
        /// </summary>
        void uom2Tapped()
        {
            if (this.order.Sent)
                return;

            this.QuantityKeypadVisible = true;
            this.viewCellModel.SelectedQuantity = "uom2";
        }

        /// <summary>
        /// Uses the same digit handling as the base method, but it targets the tile's selected
        /// unit, caps the text at 4 characters regardless of MaximumQty, and does not refresh
        /// custom tile fields. For example, UOM2 at 7 followed by 3 gives 73, and 1234 ignores
        /// further digits. If neither unit is selected, nothing is assigned.
        /// </summary>
        public override void quantityKeyPressed(object obj)
        {
            if (obj == null)
                return;

            string quantityText = "";

            if (!this.isFirstQuantityTap)
            {
                switch (this.viewCellModel.SelectedQuantity)
                {
                    case "uom1": quantityText = item.UOM1OnHand.ToString(); break;
                    case "uom2": quantityText = item.UOM2OnHand.ToString(); break;
                }

                quantityText = quantityText.TrimStart(new Char[] { '0' });
            }

            if (quantityText.Length < 4)
            {
                quantityText += obj.ToString();
            }

            this.isFirstQuantityTap = false;

            int qty = 0;
            int.TryParse(quantityText, out qty);

            this.item.Deleted = false;
            switch (this.viewCellModel.SelectedQuantity)
            {
                case "uom1": this.item.UOM1OnHand = qty; break;
                case "uom2": this.item.UOM2OnHand = qty; break;
            }

            item.CalculateInventoryQuantity();

            if (item.ID < 1)
            {
                // item must be saved to fetch attached files
                item.Save(true);
            }
            else
            {
                this.quantityValuesChanged = true;
            }
            this.OnItemModified?.Invoke(item);
            this.ItemModel.NotifyInputPropertiesChanged();
        }

        /// <summary>
        /// Drops the last digit of the selected unit count, so 73 becomes 7; a count of 0 trims to
        /// empty and is left as it is. Saving is always left to ViewDisappearing.
        /// </summary>
        public override void quantityDeletePressed(object obj)
        {
            string quantityText = "";

            switch (this.viewCellModel.SelectedQuantity)
            {
                case "uom1": quantityText = item.UOM1OnHand.ToString(); break;
                case "uom2": quantityText = item.UOM2OnHand.ToString(); break;
            }

            quantityText = quantityText.TrimStart(new Char[] { '0' });
            this.isFirstQuantityTap = false;

            if (!String.IsNullOrEmpty(quantityText))
            {
                quantityText = quantityText.Substring(0, quantityText.Length - 1);

                int qty = 0;
                int.TryParse(quantityText, out qty);

                this.item.Deleted = false;
                switch (this.viewCellModel.SelectedQuantity)
                {
                    case "uom1": this.item.UOM1OnHand = qty; break;
                    case "uom2": this.item.UOM2OnHand = qty; break;
                }

                item.CalculateInventoryQuantity();

                this.quantityValuesChanged = true;
                this.OnItemModified?.Invoke(item);
                this.ItemModel.NotifyInputPropertiesChanged();
            }
        }
    }
}
