/*
 * Shows the several items that one entry resolved to and lets the user add them or cancel. The
 * constructor snapshots the order's items into original before building the list, so items added
 * while this view is open can be told apart by ID. Both exits mark the item passed in as deleted
 * and save it. Cancel also deletes every item with a positive ID that is missing from the
 * snapshot. Done keeps those items, pops the page and calls OnDone with null.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Shared.Ordering.Headers;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Controls.Panels;
using System.Collections.ObjectModel;

namespace Shared.ViewModels.Items
{
    public class MultipleItemListViewModel : ItemListViewModel
    {
        Order order;
        Item item;

        /// <summary>
        /// A new menu list is built on every read, so changes to one returned collection do not
        /// carry over.
        /// </summary>
        public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
        {
            get
            {
                var items = new ObservableCollection<HamburgerMenuItem>();
                items.Add(new HamburgerMenuItem("HOME", ""));
                items.Add(new HamburgerMenuItem("", ""));
                items.Add(new HamburgerMenuItem("USER SETUP", ""));
                items.Add(new HamburgerMenuItem("HELP", ""));
                items.Add(new HamburgerMenuItem("REPORT A PROBLEM", ""));

                return items;
            }
        }

		public override bool SearchVisible => false;
        public override string SecondaryHeaderDisplayString => "MULTIPLE ITEM RESULTS";
        public override string DoneText => "ADD TO ORDER";

        public override ImageSource DoneImage
        {
            get
            {
                return ImageSource.FromResource("Shared.Resources.Images.circle_plus.png");
            }
        }

		public override bool ShowDoneButton => true;
        public override string BackText => "CANCEL";

        public override ImageSource BackImage
        {
            get
            {
                return ImageSource.FromResource("Shared.Resources.Images.circle_cancel.png");
            }
        }

        List<Item> original = new List<Item>();

        public MultipleItemListViewModel(
            INavigation navigation,
            Order order,
            Item item,
            List<ItemDetail> itemDetails) : base(navigation, order, null)
        {
            this.order = order;
            this.item = item;

            // The snapshot must be taken before the list is built, since removeAddedItems compares
            // IDs against it.
            original.AddRange(order.All());

            constructItemList(itemDetails);
        }

        public override void BackMethod()
        {
            removeOriginalItem();

            removeAddedItems();

            // Raised once after the deletions, passing null rather than a single item.
            order.NotifyItemModified(null);

            base.BackMethod();
        }

        protected async override void doneMethod()
        {
            removeOriginalItem();

            order.NotifyItemModified(null);

            // PopAsync is not awaited, so OnDone is invoked without waiting for the pop to finish.
            navigation.PopAsync(false);
            OnDone?.Invoke(null);
        }

        private void removeOriginalItem()
        {
            item.Deleted = true;
            item.Save(true);
        }

        private void removeAddedItems()
        {
           // Works on a copy of the order's items while deleting from it.
           var items = new List<Item>();
            items.AddRange(order.All());

            foreach (var item in items)
            {
                // An item counts as added only when its ID is positive and absent from the
                // snapshot; items with IDs of zero or below are left alone.
                if (!original.Any(x => x.ID == item.ID) && item.ID > 0)
                {
                    item.Deleted = true;
                    item.Save(true);
                }
            }
        }
	}
}
