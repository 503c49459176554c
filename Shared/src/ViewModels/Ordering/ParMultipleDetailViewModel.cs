/*
 * Drives the detail screen for an item counted in two units of measure against a par level.
 * CreateItemViewModel builds the tile model and wires its two unit taps and its plus tap to
 * selectors that set SelectedQuantity to "uom1", "uom2" or "qty" and open the keypad. Key and
 * delete presses then edit that field digit by digit. A change to either unit count is passed
 * through item.ApplyOnHandQuantities, and Qty is recomputed from item.Details.ParQty; a typed Qty
 * is marked as an override instead. The handlers read the viewCellModel field, so
 * CreateItemViewModel must run first.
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
    public class ParMultipleDetailViewModel : DetailViewModel
    {
        /// <summary>
        /// Tile model from the latest CreateItemViewModel call; its SelectedQuantity picks the
        /// field that keypad input edits.
        /// </summary>
        private ParItemMultipleViewDetailModel viewCellModel;

        public override View CreateItemTile()
        {
            return new ParMultipleTile();
        }

        /// <summary>
        /// Replaces viewCellModel on every call, so later taps and keys act on the newest tile.
        /// </summary>
        public override ItemViewCellModel CreateItemViewModel(Item item)
        {
            viewCellModel = new ParItemMultipleViewDetailModel(item, onActionClicked);
            viewCellModel.UOM1Increment = new Command(uom1Tapped);
            viewCellModel.UOM2Increment = new Command(uom2Tapped);
            viewCellModel.PlusCommand = new Command(quantityTapped);
            return viewCellModel;
        }

        /// <summary>
        /// The keypad stays hidden until one of the three fields is tapped.
        /// </summary>
        public ParMultipleDetailViewModel(INavigation navigation, Order order, Item item, bool postLookupPopUp = false) : base(navigation, order, item, postLookupPopUp)
        {
            QuantityKeypadVisible = false;
        }

        /// <summary>
        /// No field can be selected on a sent order. Otherwise the unit is recorded before the
        /// keypad is shown.
        /// </summary>
        void uom1Tapped()
        {
            if (order.Sent) return;
            viewCellModel.SelectedQuantity = "uom1";
            this.QuantityKeypadVisible = true;
        }

        void uom2Tapped()
        {
            if (order.Sent) return;
            viewCellModel.SelectedQuantity = "uom2";
            this.QuantityKeypadVisible = true;
        }

        void quantityTapped()
        {
            if (order.Sent) return;
            viewCellModel.SelectedQuantity = "qty";
            this.QuantityKeypadVisible = true;
        }

        /// <summary>
        /// After the first tap, input extends the selected field's current value; on the first tap
        /// it starts empty, so the digit replaces the value. Example: UOM2OnHand 3 and key "6" give
        /// 36 on a later tap and 6 on the first tap. Text of four characters is not extended, and
        /// text that int.TryParse rejects yields 0.
        /// </summary>
        public override void quantityKeyPressed(object obj)
        {
            if (obj == null) return;

            string quantity = "";

            if (!isFirstQuantityTap)
            {
                switch (viewCellModel.SelectedQuantity)
                {

                    case "uom1":
                        quantity = item.UOM1OnHand.ToString();
                        break;
                    case "uom2":
                        quantity = item.UOM2OnHand.ToString();
                        break;
                    case "qty":
                        quantity = item.Qty.ToString();
                        break;
                }

                // Removing leading zeros makes a zero value start from empty text.
                quantity = quantity.TrimStart(new char[] { '0' });
            }

            if (quantity.Length < 4) quantity += obj.ToString();
            isFirstQuantityTap = false;

            int qty = 0;
            int.TryParse(quantity, out qty);

            item.Deleted = false;

            switch (viewCellModel.SelectedQuantity)
            {

                // A unit count clears the override. ApplyOnHandQuantities runs before QtyOnHand is
                // read, so the reorder amount follows from the new count. Example: ParQty 24 and
                // QtyOnHand 10 give Qty 14; QtyOnHand 30 gives -6, which is floored to 0.
                case "uom1":
                    item.UOM1OnHand = qty;
                    item.OverrideApplied = false;
                    item.ApplyOnHandQuantities();
                    item.Qty = item.Details.ParQty - item.QtyOnHand;
                    if (item.Qty < 0) item.Qty = 0;
                    break;
                case "uom2":
                    item.UOM2OnHand = qty;
                    item.OverrideApplied = false;
                    item.ApplyOnHandQuantities();
                    item.Qty = item.Details.ParQty - item.QtyOnHand;
                    if (item.Qty < 0) item.Qty = 0;
                    break;
                // A Qty typed directly is stored as entered and sets OverrideApplied.
                case "qty":
                    item.Qty = qty;
                    item.OverrideApplied = true;
                    break;
            }

            // New items (ID below 1) are saved on their first keystroke; existing items are only
            // flagged as changed.
            if (item.ID < 1) item.Save();
            else quantityValuesChanged = true;

            OnItemModified?.Invoke(item);
            ItemModel.NotifyInputPropertiesChanged();
        }


        /// <summary>
        /// Drops the last digit of the selected field. UOM1OnHand 36 becomes 3, and 3 becomes 0
        /// because the empty text fails to parse. The method leaves first-tap mode, so the
        /// following digits append.
        /// </summary>
        public override void quantityDeletePressed(object obj)
        {
            string quantity = "";

            switch (viewCellModel.SelectedQuantity)
            {

                case "uom1":
                    quantity = item.UOM1OnHand.ToString();
                    break;
                case "uom2":
                    quantity = item.UOM2OnHand.ToString();
                    break;
                case "qty":
                    quantity = item.Qty.ToString();
                    break;
            }

            quantity = quantity.TrimStart(new char[] { '0' });
            isFirstQuantityTap = false;

            // A zero field trims to empty, so nothing changes and no notification fires. This path
            // flags the change but never calls Save.
            if (!String.IsNullOrEmpty(quantity))
            {
                quantity = quantity.Substring(0, quantity.Length - 1);
                int qty = 0;
                int.TryParse(quantity, out qty);

                item.Deleted = false;
                switch (viewCellModel.SelectedQuantity)
                {
                    case "uom1":
                        item.UOM1OnHand = qty;
                        item.OverrideApplied = false;
                        item.ApplyOnHandQuantities();
                        item.Qty = item.Details.ParQty - item.QtyOnHand;
                        if (item.Qty < 0) item.Qty = 0;
                        break;
                    case "uom2":
                        item.UOM2OnHand = qty;
                        item.OverrideApplied = false;
                        item.ApplyOnHandQuantities();
                        item.Qty = item.Details.ParQty - item.QtyOnHand;
                        if (item.Qty < 0) item.Qty = 0;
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
    }
}
