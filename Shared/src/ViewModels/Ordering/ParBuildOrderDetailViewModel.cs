/*
 * Drives the detail screen for one item of a par-build order, where the user keys in an on-hand
 * count and the order quantity follows from it. CreateItemViewModel builds the tile model and
 * wires its taps to handlers that choose which field the shared quantity keypad edits, stored in
 * SelectedQuantity as "qoh" or "qty". quantityKeyPressed and quantityDeletePressed then rewrite
 * that field digit by digit, recompute Qty from PAR when the on-hand count changes, and notify
 * listeners. The tap and key handlers read the viewCellModel field, so CreateItemViewModel must
 * run before any tap or key reaches them.
 */
using System;
using Shared;
using Shared.ViewCellModels.Items;
using Shared.Ordering.Headers;
using Shared.Controls.ItemTiles;
using Shared.Ordering.Elements;
using Xamarin.Forms;

namespace Shared.ViewModels.Ordering
{
    public class ParBuildOrderDetailViewModel : DetailViewModel
    {

        /// <summary>
        /// Tile model from the most recent CreateItemViewModel call; its SelectedQuantity string
        /// decides which item field keypad input goes to.
        /// </summary>
        private ParBuildItemViewDetailModel viewCellModel;

        public override View CreateItemTile()
        {
            return new ParBuildTile();
        }

        /// <summary>
        /// Each call replaces viewCellModel, so the handlers act on the newest tile. The QOH tap
        /// and the plus tap go to the keypad selectors below; the PAR tap goes to parTapped.
        /// </summary>
        public override ItemViewCellModel CreateItemViewModel(Item item)
        {
            viewCellModel = new ParBuildItemViewDetailModel(item, onActionClicked);
            viewCellModel.PARIncrement = new Commands.TapCommand(parTapped);
            viewCellModel.QOHIncrement = new Commands.TapCommand(qohTapped);
            viewCellModel.PlusCommand = new Command(qtyTapped);
            return viewCellModel;
        }

        /// <summary>
        /// The keypad starts hidden and opens only when a field is selected.
        /// </summary>
        public ParBuildOrderDetailViewModel(INavigation navigation, Order order, Item item, bool postLookupPopUp = false) : base(navigation, order, item, postLookupPopUp)
        {
            QuantityKeypadVisible = false;
        }

        public override void ViewAppearing(bool firstApperance)
        {
            // On the first appearance the on-hand field is selected and the keypad opened at once,
            // unless the order is already sent; this happens before the base class runs its own
            // appearance logic.
            if (firstApperance) qohTapped();
            base.ViewAppearing(firstApperance);
        }

        private void parTapped()
        {
        }

        /// <summary>
        /// Selection is blocked once the order is sent, so the keypad stays closed and
        /// SelectedQuantity keeps its value.
        /// </summary>
        private void qohTapped()
        {
            if (order.Sent) return;
            this.QuantityKeypadVisible = true;
            viewCellModel.SelectedQuantity = "qoh";
        }

        private void qtyTapped()
        {
            if (order.Sent) return;
            this.QuantityKeypadVisible = true;
            viewCellModel.SelectedQuantity = "qty";
        }

        /// <summary>
        /// Builds the new value as text. After the first tap it starts from the field's current
        /// value; on the first tap it starts empty, so the first digit replaces what was there.
        /// Example: with QtyOnHand 12, a later tap of "5" turns "12" into "125" and stores 125,
        /// while the same key on the first tap stores 5.
        /// </summary>
        public override void quantityKeyPressed(object obj)
        {
            if (obj == null) return;

            string quantity = "";

            if (!isFirstQuantityTap)
            {
                switch (viewCellModel.SelectedQuantity)
                {

                    case "qoh":
                        quantity = item.QtyOnHand.ToString();
                        break;
                    case "qty":
                        quantity = item.Qty.ToString();
                        break;
                }

                // Stripping leading zeros makes a current value of 0 start from empty text.
                quantity = quantity.TrimStart(new char[] { '0' });
            }

            // Input is capped at four characters. Once the text holds four, further digits are
            // ignored and the value is written back unchanged, so 1234 stays 1234.
            if (quantity.Length < 4) quantity += obj.ToString();
            isFirstQuantityTap = false;

            int qty = 0;
            // Text that int.TryParse rejects leaves qty at 0, and that 0 is written to the field.
            int.TryParse(quantity, out qty);

            // Any edit clears the item's Deleted flag.
            item.Deleted = false;

            switch (viewCellModel.SelectedQuantity)
            {

                // A typed on-hand count clears the override and recomputes Qty from PAR. A typed
                // Qty sets OverrideApplied, which marks the entry as manual.
                case "qoh":
                    item.QtyOnHand = qty;
                    item.OverrideApplied = false;
                    calculateQuantity();
                    break;
                case "qty":
                    item.Qty = qty;
                    item.OverrideApplied = true;
                    break;
            }

            // An item without a stored ID (below 1) is saved on its first keystroke; an existing
            // item is only flagged through quantityValuesChanged.
            if (item.ID < 1) item.Save();
            else quantityValuesChanged = true;

            OnItemModified?.Invoke(item);
            ItemModel.NotifyInputPropertiesChanged();
        }


        /// <summary>
        /// Removes the last digit of the selected field. QtyOnHand 125 becomes 12, and 7 becomes 0
        /// because the empty text fails to parse. The method also ends first-tap mode, so the next
        /// digit appends to the shortened value.
        /// </summary>
        public override void quantityDeletePressed(object obj)
        {
            string quantity = "";

            switch (viewCellModel.SelectedQuantity)
            {
                case "qoh":
                    quantity = item.QtyOnHand.ToString();
                    break;
                case "qty":
                    quantity = item.Qty.ToString();
                    break;
            }

            quantity = quantity.TrimStart(new char[] { '0' });
            isFirstQuantityTap = false;

            // A field at 0 trims to empty text, so the method changes nothing and raises no
            // notification. Unlike a key press, this path never calls Save; it only sets
            // quantityValuesChanged.
            if (!string.IsNullOrEmpty(quantity))
            {
                quantity = quantity.Substring(0, quantity.Length - 1);
                int qty = 0;
                int.TryParse(quantity, out qty);

                item.Deleted = false;
                switch (viewCellModel.SelectedQuantity)
                {
                    case "qoh":
                        item.QtyOnHand = qty;
                        item.OverrideApplied = false;
                        calculateQuantity();
                        break;
                    case "qty":
                        item.Qty = qty;
                        item.OverrideApplied = true;
                        break;
                }

                quantityValuesChanged = true;
                OnItemModified?.Invoke(item);
                ItemModel.NotifyInputPropertiesChanged();
            }
        }

        /// <summary>
        /// Example: PAR 10 and QtyOnHand 4 give Qty 6. QtyOnHand 12 gives -2, which is floored to
        /// 0, so Qty is never negative.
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
