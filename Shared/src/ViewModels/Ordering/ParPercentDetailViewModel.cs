/*
 * Drives the detail screen for an item on a par-percent order, where the PAR level, the quantity
 * on hand and a percentage are keyed in on a shared keypad. CreateItemViewModel builds the tile
 * model and wires its three taps to selectors that set SelectedQuantity to "par", "qoh" or
 * "percent" and open the keypad. Key and delete presses then rewrite the selected field digit by
 * digit. The percentage is clamped to 0–100, and no order quantity is computed here. The handlers
 * rely on the viewCellModel field set by CreateItemViewModel.
 */
using System;
using Shared;
using Shared.ViewModels.Ordering;
using Shared.ViewCellModels.Items;
using Shared.Ordering.Headers;
using Shared.Controls.ItemTiles;
using Shared.Ordering.Elements;
using Xamarin.Forms;

namespace Shared.ViewModels.Ordering
{
    public class ParPercentDetailViewModel : DetailViewModel
    {

        /// <summary>
        /// Tile model from the last CreateItemViewModel call; its SelectedQuantity routes keypad
        /// input.
        /// </summary>
        private ParItemPercentViewDetailModel viewCellModel;

        public override View CreateItemTile()
        {
            return new ParPercentTile();
        }

        /// <summary>
        /// Each call replaces viewCellModel. This tile gets no plus command; its third tap selects
        /// the percentage.
        /// </summary>
        public override ItemViewCellModel CreateItemViewModel(Item item)
        {
            viewCellModel = new ParItemPercentViewDetailModel(item, onActionClicked);
            viewCellModel.PARIncrement = new Commands.TapCommand(parTapped);
            viewCellModel.QOHIncrement = new Commands.TapCommand(qohTapped);
            viewCellModel.PercentIncrement = new Commands.TapCommand(percentTapped);
            return viewCellModel;
        }

        public ParPercentDetailViewModel(INavigation navigation, Order order, Item item, bool postLookupPopUp = false) : base(navigation, order, item, postLookupPopUp)
        {
            QuantityKeypadVisible = false;
        }

        /// <summary>
        /// The selectors refuse a sent order, so the keypad stays hidden and the selection
        /// unchanged.
        /// </summary>
        private void parTapped()
        {
            if (order.Sent) return;
            viewCellModel.SelectedQuantity = "par";
            this.QuantityKeypadVisible = true;
        }

        private void qohTapped()
        {
            if (order.Sent) return;
            viewCellModel.SelectedQuantity = "qoh";
            this.QuantityKeypadVisible = true;
        }

        private void percentTapped()
        {
            if (order.Sent) return;
            viewCellModel.SelectedQuantity = "percent";
            this.QuantityKeypadVisible = true;
        }

        /// <summary>
        /// After the first tap, digits extend the current value; on the first tap they replace it.
        /// Example: Percent 5 plus key "0" gives 50 on a later tap and 0 on the first tap. Leading
        /// zeros are trimmed so a zero value starts empty, and text that doesn't parse gives 0.
        /// </summary>
        public override void quantityKeyPressed(object obj)
        {
            if (obj == null) return;

            string quantity = "";

            if (!isFirstQuantityTap)
            {
                switch (viewCellModel.SelectedQuantity)
                {
                    case "par":
                        quantity = item.PAR.ToString();
                        break;
                    case "qoh":
                        quantity = item.QtyOnHand.ToString();
                        break;
                    case "percent":
                        quantity = item.Percent.ToString();
                        break;
                }

                quantity = quantity.TrimStart(new char[] { '0' });
            }

            // The text stops growing at four characters, so values up to 9999 can be typed before
            // clamping.
            if (quantity.Length < 4) quantity += obj.ToString();
            isFirstQuantityTap = false;

            int qty = 0;
            int.TryParse(quantity, out qty);

            item.Deleted = false;

            switch (viewCellModel.SelectedQuantity)
            {

                case "par":
                    item.PAR = qty;
                    break;
                case "qoh":
                    item.QtyOnHand = qty;
                    break;
                // The percentage is held between 0 and 100, so typing 150 stores 100.
                case "percent":
                    if (qty < 0) qty = 0;
                    if (qty > 100) qty = 100;
                    item.Percent = qty;
                    break;
            }

            // An unsaved item (ID below 1) is saved on this keystroke; otherwise the change is
            // only flagged.
            if (item.ID < 1) item.Save();
            else quantityValuesChanged = true;

            OnItemModified?.Invoke(item);
            ItemModel.NotifyInputPropertiesChanged();
        }


        /// <summary>
        /// Removes the last digit of the selected field. Percent 75 becomes 7, then 0 because the
        /// empty text fails to parse. First-tap mode ends, so new digits append.
        /// </summary>
        public override void quantityDeletePressed(object obj)
        {
            string quantity = "";

            switch (viewCellModel.SelectedQuantity)
            {
                case "par":
                    quantity = item.PAR.ToString();
                    break;
                case "qoh":
                    quantity = item.QtyOnHand.ToString();
                    break;
                case "percent":
                    quantity = item.Percent.ToString();
                    break;
            }

            quantity = quantity.TrimStart(new char[] { '0' });
            isFirstQuantityTap = false;

            // A zero field trims to empty, and nothing happens. The clamp also runs here, though
            // removing a digit never raises the value.
            if (!string.IsNullOrEmpty(quantity))
            {
                quantity = quantity.Substring(0, quantity.Length - 1);
                int qty = 0;
                int.TryParse(quantity, out qty);

                item.Deleted = false;
                switch (viewCellModel.SelectedQuantity)
                {
                    case "par":
                        item.PAR = qty;
                        break;
                    case "qoh":
                        item.QtyOnHand = qty;
                        break;
                    case "percent":
                        if (qty < 0) qty = 0;
                        if (qty > 100) qty = 100;
                        item.Percent = qty;
                        break;
                }

                quantityValuesChanged = true;
                OnItemModified?.Invoke(item);
                ItemModel.NotifyInputPropertiesChanged();
            }
        }
    }
}
