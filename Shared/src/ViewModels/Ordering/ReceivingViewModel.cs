/*
 * Runs the receiving screen for an order. It lists the order's items, newest modification first,
 * and lets the user switch between all items and only those whose receiving status is not EXACT.
 * The first shortcut toggles that filter through shortcutMethod, which flips showingAllItems and
 * rebuilds the list with populateItemList; getAllItemsInOrder applies the filter. Send and delete
 * are removed from the menu, the slide-out shows a DONE button that leaves the screen, and a
 * "totals" slide-out action opens a totals view. A LiveTotalModel, created on first access to
 * TotalModel, recalculates totals when items change.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Shared.Ordering.Headers;
using Shared.Controls.ItemTiles;
using Shared.Ordering.Elements;
using Shared.Helpers.Barcodes;
using Shared.Views.Totals;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements.Enums;
using Shared.ViewModels.Ordering.Submodels;
using Shared.Ordering.Elements.Helpers;
using Shared.Controls.Panels;
using Shared.Extensions;
using Shared.ViewCellModels.Items;
using Xamarin.Forms;

namespace Shared.ViewModels.Ordering
{


    public class ReceivingViewModel : OrderViewModel
    {

        /// <summary>
        /// Built anew on each read from the base menu, without entries whose text is "send" or
        /// "delete" in any letter case.
        /// </summary>
        public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
        {
            get
            {
                List<HamburgerMenuItem> items = base.HamburgerMenuItems.ToList();

                items.RemoveAll(x => x.Text.ToLower() == "send");
                items.RemoveAll(x => x.Text.ToLower() == "delete");

                ObservableCollection<HamburgerMenuItem> r = new ObservableCollection<HamburgerMenuItem>();
                r.AddRange(items);

                return r;
            }
        }

        public override bool ShowDoneInSlideout
        {
            get
            {
                return true;
            }
        }

        public override ImageSource DoneImage
        {
            get
            {
                return ImageSource.FromResource("Shared.Resources.Images.circle_done.png", (System.Reflection.Assembly)null);
            }
        }


        public override string DoneText
        {
            get
            {
                return "DONE";
            }
        }

        /// <summary>
        /// Created on first read. Building a LiveTotalModel calculates the totals and points
        /// order.OnItemModified at it.
        /// </summary>
        public virtual LiveTotalModel TotalModel
        {
            get
            {
                if (totalModel == null)
                {
                    totalModel = new LiveTotalModel(order);
                }
                return totalModel;
            }
        }

        protected override ItemViewCellModel createItemViewCellModel(Item item)
        {
            return base.createItemViewCellModel(item);
        }

        /// <summary>
        /// Filter state: true lists every item, false lists only items whose receiving status isn't
        /// EXACT.
        /// </summary>
        bool showingAllItems = true;
        List<Item> allCheckInItems = new List<Item>();

        /// <summary>
        /// The first shortcut is replaced by the filter toggle, labelled for the mode it switches
        /// to. The list is then filled using the initial all-items state.
        /// </summary>
        public ReceivingViewModel(INavigation navigation, Order order) : base(navigation, order)
        {

            this.Shortcuts[0] = new Shortcut() { Label = "INCOMPLETE", Action = "incomplete" };

            populateItemList();
        }

        public override void ViewAppearing(bool firstApperance)
        {
            base.ViewAppearing(firstApperance);
            HideWaitScreen();
        }

        /// <summary>
        /// Both modes sort by Modified, newest first, so the most recently changed items lead. The
        /// filtered mode asks ReceivingItemHelper for each item's status.
        /// </summary>
        protected override List<Item> getAllItemsInOrder()
        {
            List<Item> items = order.All();
            if (showingAllItems)
            {
                return items.OrderByDescending(x => x.Modified).ToList();
            }
            else
            {
                ReceivingItemHelper helper = new ReceivingItemHelper();
                return items.FindAll(x => helper.GetStatus(x) != ReceivingStatus.EXACT).OrderByDescending(x => x.Modified).ToList();

            }
        }

        protected override string performTypeSpecificParsing(string input)
        {

            return input;
        }

        /// <summary>
        /// Returns true for every value, so a found item always goes ahead.
        /// </summary>
        protected override bool proceedWithFoundItem(string value, Item item)
        {

            // check for EWM barcode
            if (value.Length > 8) value.Substring(2);

            Item itemToCheckIn = null;

            // check for the item in the loaded items
            foreach (Item checkInItem in allCheckInItems)
            {
                if (!checkInItem.Deleted)
                {
                    if (checkInItem.Number == value) itemToCheckIn = checkInItem;
                    if (checkInItem.ContainsSearchKey(value)) itemToCheckIn = checkInItem;
                    if (checkInItem.Details != null)
                    {
                        if (checkInItem.Details.UPC1 == value) itemToCheckIn = checkInItem;
                        if (checkInItem.Details.UPC2 == value) itemToCheckIn = checkInItem;
                        if (checkInItem.Details.UPC3 == value) itemToCheckIn = checkInItem;
                        if (itemToCheckIn != null) break;
                    }

                }
            }

            return true;

        }


        /// <summary>
        /// Items with no Details are not passed on to the base search completion.
        /// </summary>
        protected override void completeSearch(Item item)
        {
            if (item == null) return;
            if (item.Details == null) return;

            base.completeSearch(item);
        }

        /// <summary>
        /// Switches between the two filter states. The shortcut's label and action are swapped to
        /// name the other mode, the list is rebuilt, and a Shortcuts change is raised so the button
        /// text updates.
        /// </summary>
        protected override void shortcutMethod(object obj)
        {
            if (obj == null) return;

            Shortcut shortcut = obj as Shortcut;
            if (shortcut.Action == "incomplete")
            {
                shortcut.Label = "ALL";
                shortcut.Action = "all";
                showingAllItems = false;
            }
            else
            {
                shortcut.Label = "INCOMPLETE";
                shortcut.Action = "incomplete";
                showingAllItems = true;
            }
            populateItemList();
            NotifyPropertyChanged("Shortcuts");
        }

        /// <summary>
        /// Only the "totals" action, matched without regard to letter case, is handled here: it
        /// pushes an OrderTotalView without animation. Every other action goes to the base class.
        /// </summary>
        public override async Task SlideoutAction(object obj)
        {
            if (obj.ToString().ToLower() == "totals")
            {
                OrderTotalView totalView = new OrderTotalView(order);
                await navigation.PushAsync(totalView, false);
            }
            else
            {
                base.SlideoutAction(obj);
            }
        }

        /// <summary>
        /// DONE leaves the screen with no further steps.
        /// </summary>
        protected override void doneMethod()
        {
            ExitScreen();
        }

        /// <summary>
        /// Besides refreshing the totals, constructing the LiveTotalModel reassigns
        /// order.OnItemModified to that new model. The page is then popped without animation.
        /// </summary>
        public override void ExitScreen()
        {
            // gives the totals a refreshed count if the page isnt created
            LiveTotalModel liveTotal = new LiveTotalModel(order);
            navigation.PopAsync(false);

        }

    }
}
