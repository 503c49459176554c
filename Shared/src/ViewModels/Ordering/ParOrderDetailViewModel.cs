/*
 * Drives the detail screen for an item on a par order, where the PAR level, the quantity on hand
 * and the order quantity can each be typed on a shared keypad. The tile model from
 * CreateItemViewModel routes its three taps to selectors that set SelectedQuantity to "par", "qoh"
 * or "qty" and show the keypad. Key and delete presses edit the selected field digit by digit. A
 * change to PAR or on-hand recomputes Qty through calculateQuantity, while a typed Qty is kept as
 * entered. The handlers use the viewCellModel field, which only CreateItemViewModel assigns.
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
    public class ParOrderDetailViewModel : DetailViewModel
    {

        /// <summary>
        /// Latest tile model; its SelectedQuantity names the field that the keypad edits.
        /// </summary>
        private ParItemViewDetailModel viewCellModel;

        public override View CreateItemTile()
        {
            return new ParTile();
        }

        /// <summary>
        /// Each call replaces viewCellModel, so the handlers follow the newest tile.
        /// </summary>
        public override ItemViewCellModel CreateItemViewModel(Item item)
        {
            viewCellModel = new ParItemViewDetailModel(item, onActionClicked);
            viewCellModel.PARIncrement = new Commands.TapCommand(parTapped);
            viewCellModel.QOHIncrement = new Commands.TapCommand(qohTapped);
            viewCellModel.PlusCommand = new Command(qtyTapped);
            return viewCellModel;
        }

        public ParOrderDetailViewModel(INavigation navigation, Order order, Item item, bool postLookupPopUp = false) : base(navigation, order, item, postLookupPopUp)
        {
            QuantityKeypadVisible = false;
        }

        /// <summary>
        /// Each selector does nothing on a sent order, so the keypad stays closed. Otherwise it
        /// records the field and opens the keypad.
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

        private void qtyTapped()
        {
            if (order.Sent) return;
            viewCellModel.SelectedQuantity = "qty";
            this.QuantityKeypadVisible = true;
        }

        /// <summary>
        /// Later taps extend the field's current value, and the first tap starts from empty text.
        /// Example: PAR 8 followed by key "0" gives 80 on a later tap and 0 on the first tap.
        /// Leading zeros are trimmed so a 0 field starts empty, and a failed int.TryParse gives 0.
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
                    case "qty":
                        quantity = item.Qty.ToString();
                        break;
                }

                quantity = quantity.TrimStart(new char[] { '0' });
            }

            // At most four characters are kept. Once the text has four, the new digit is dropped
            // and the value is written back unchanged.
            if (quantity.Length < 4) quantity += obj.ToString();
            isFirstQuantityTap = false;

            int qty = 0;
            int.TryParse(quantity, out qty);

            item.Deleted = false;

            switch (viewCellModel.SelectedQuantity)
            {

                // In this class, PAR and on-hand changes both feed calculateQuantity, so Qty
                // follows the latest pair. A typed Qty stays until one of them changes again.
                case "par":
                    item.PAR = qty;
                    calculateQuantity();
                    break;
                case "qoh":
                    item.QtyOnHand = qty;
                    calculateQuantity();
                    break;
                case "qty":
                    item.Qty = qty;
                    break;
            }

            // An item with an ID below 1 is saved straight away; a stored item is only flagged in
            // quantityValuesChanged.
            if (item.ID < 1) item.Save();
            else quantityValuesChanged = true;

            OnItemModified?.Invoke(item);
            ItemModel.NotifyInputPropertiesChanged();
        }


        /// <summary>
        /// Removes the last digit of the selected field. Qty 45 becomes 4, and 4 becomes 0 because
        /// the empty text doesn't parse. First-tap mode ends, so the next digit appends.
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
                case "qty":
                    quantity = item.Qty.ToString();
                    break;
            }

            quantity = quantity.TrimStart(new char[] { '0' });
            isFirstQuantityTap = false;

            // A field already at 0 trims to empty, and the method returns without changes or
            // notifications.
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
                        calculateQuantity();
                        break;
                    case "qoh":
                        item.QtyOnHand = qty;
                        calculateQuantity();
                        break;
                    case "qty":
                        item.Qty = qty;
                        break;
                }

                quantityValuesChanged = true;
                OnItemModified?.Invoke(item);
                ItemModel.NotifyInputPropertiesChanged();
            }
        }

        /// <summary>
        /// Example: PAR 20 and QtyOnHand 5 give Qty 15. QtyOnHand 25 gives -5, which is floored to
        /// 0.
        /// </summary>
        void calculateQuantity()
        {
            // An on-hand never counted (-1) counts as 0.
            double qty = item.PAR - Math.Max(item.QtyOnHand, 0);
            if (qty < 0) qty = 0;
            item.Qty = qty;
        }
    }
}
