/*
 * Builds a dashboard for the architect's most recent type and customer. The constructor takes the
 * last type's prompt item as the reference that styles the create-new button and its labels. It
 * then fills the grid it was given with one button per matching header, two per row. Tapping a
 * header button opens that header through OrderTypeHelper. Tapping create marks order selection
 * complete and hands the same architect to a HeaderCreator. Headers are read from
 * HeaderContainer.All, so only headers already in the container appear.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Shared.Commands;
using Shared.Controls.Buttons;
using Shared.Controls.Panels;
using Shared.Customization;
using Shared.Delegates;
using Shared.Extensions;
using Shared.Helpers.Offline;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Containers;
using Shared.Ordering.Creators;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers;
using Shared.Ordering.Helpers;
using Shared.Ordering.Headers.Base;
using Shared.Ordering.Headers.Architects;
using Shared.Setup;
using Shared.ViewCellModels.Dashboards;
using Xamarin.Forms;
using static Shared.Delegates.Delegates;

namespace Shared.ViewModels.Dashboards
{
    /// <summary>
    /// Dashboard for the last chosen type and customer in the architect: one button per open
    /// matching header plus a create-new button styled like that type.
    /// </summary>
    public class ActiveDashboardViewModel : Base.BaseViewModel
    {
        /// <summary>
        /// Built once in the constructor, and every NewButton property and OpenText reads it. Types
        /// added to the architect later do not change these labels or colors.
        /// </summary>
        private DashboardTypeViewCellModel referenceItem;

        /// <summary>
        /// The view's grid. Buttons are added to its children and placed by row and column here,
        /// not through a bound collection.
        /// </summary>
        private Grid gridButtons;

        /// <summary>
        /// The same instance goes to HeaderCreator on create, so the OrderSelectCompleted flag set
        /// here carries into creation.
        /// </summary>
        private HeaderArchitect architect;

        /// <summary>
        /// Handed to each HeaderCreator built in newTappedMethod as its created callback.
        /// </summary>
        private OnHeaderCreatedDelegate onHeaderCreated;

        #region properties

        public Color NewButtonBackColor
        {
            get
            {
                return this.referenceItem.BackColor;
            }
        }

        public Color NewButtonImageColor
        {
            get
            {
                return this.referenceItem.ForeColor;
            }
        }

        public Color NewButtonTextColor
        {
            get
            {
                return this.referenceItem.TextColor;
            }
        }

        public ImageSource NewButtonImageSource
        {
            get
            {
                return this.referenceItem.Source;
            }
        }

        public string NewButtonText
        {
            get
            {
                // For example, prompt text "PICKUP" gives "PICKUP - CREATE NEW".
                return this.referenceItem.Text + " - CREATE NEW";
            }
        }

        public string OpenText
        {
            get
            {
                return this.referenceItem.Text + " - CURRENTLY OPEN";
            }
        }

        public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
        {
            get
            {
                // A fresh collection is built on every read, so the offline entries reflect the
                // settings at the time the menu is shown.
                var hamburgerMenuItems = new ObservableCollection<HamburgerMenuItem>();

                hamburgerMenuItems.Add(new HamburgerMenuItem("HOME", ""));
                hamburgerMenuItems.Add(new HamburgerMenuItem("", ""));

                // The offline entries sit between HOME and the setup and help entries.
                OfflineOptionHelper offlineOptionHelper = new OfflineOptionHelper(this.settings);
                hamburgerMenuItems.AddRange(offlineOptionHelper.GetHamburgerMenuItems());

                hamburgerMenuItems.Add(new HamburgerMenuItem("USER SETUP", ""));
                hamburgerMenuItems.Add(new HamburgerMenuItem("HELP", ""));
                hamburgerMenuItems.Add(new HamburgerMenuItem("REPORT A PROBLEM", ""));

                return hamburgerMenuItems;
            }
        }

        public ObservableCollection<DashboardTypeViewCellModel> Items { get; set; } = new ObservableCollection<DashboardTypeViewCellModel>();

        public TapCommand NewCommand { get; set; }

        public TapCommand ItemTappedCommand { get; set; }

        public override string PrimaryHeaderDisplayString
        {
            get
            {
                return base.PrimaryHeaderDisplayString;
            }
        }

        public override string SecondaryHeaderDisplayString
        {
            get
            {
                return "CUSTOMERS";
            }
        }

        #endregion

        #region constructors

        public ActiveDashboardViewModel(INavigation navigation, Grid gridButtons, HeaderArchitect architect, OnHeaderSelectedHandler onHeaderCreated) : base(navigation)
        {
            this.architect = architect;
            this.gridButtons = gridButtons;
            // Needs at least one type in the architect; Last() throws on an empty list.
            this.referenceItem = new DashboardTypeViewCellModel(architect.Types.Last().PromptItem);
            this.ItemTappedCommand = new TapCommand(itemTappedMethod, 1000);
            this.NewCommand = new TapCommand(newTappedMethod, 1000);

            // This call has no await, so it runs to completion before the constructor returns,
            // even though it is async void. The grid is therefore full once construction ends.
            populateDasboardButtons();
        }

        #endregion

        #region methods

        #region overrides

        public async override void ViewAppearing(bool firstAppearance)
        {
            base.ViewAppearing(firstAppearance);
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
        }

        public override async Task SlideoutAction(object obj)
        {
            await base.SlideoutAction(obj);
        }

        #endregion

        private void newTappedMethod(object obj)
        {
            // Marks order selection done so the creator moves on from selection instead of asking
            // again.
            this.architect.OrderSelectCompleted = true;
            HeaderCreator orderCreator = new HeaderCreator(navigation, this.settings, this.architect, onHeaderCreated);
            orderCreator.Next();
        }

        private void itemTappedMethod(object obj)
        {
            if (obj == null)
            {
                return;
            }

            var model = obj as DashboardTypeViewCellModel;
            // For buttons built in populateDasboardButtons, Header is the header matched there.
            Header header = model.Header;

            // Uses the header's first customer; a header with no customers throws here.
            var orderTypeHelper = new OrderTypeHelper(header.Customers.First(), settings, header);
            orderTypeHelper.ShowAlertBeforeNavigating = false;
            orderTypeHelper.Navigate(this.navigation);
        }

        /// <summary>
        /// Matches headers on the last type and customer in the architect, the same ones the create
        /// button uses.
        /// </summary>
        private async void populateDasboardButtons()
        {
            // Both lists must be non-empty, because Last() throws on an empty list.
            var type = architect.Types.Last();
            var customer = architect.Customers.Last();
            var i = 0;
            // The container's order decides the button order, filling left to right and then top
            // to bottom.
            foreach (var header in HeaderContainer.All)
            {
                ////////////////////////////////
                /// Don't display stuff we don't want
                /// to make available
                if (header.Deleted || header.Sent)
                {
                    continue;
                }

                // A header is shown only when it is neither deleted nor sent, matches the customer
                // and matches the type. The customer check runs before the type check.
                if (!header.HasCustomerLike(customer))
                {
                    continue;
                }

                if (!header.HasTypeLike(type))
                {
                    continue;
                }
                ////////////////////////////////

                var item = type.PromptItem.Clone();
                // A clone is used so per-button overrides do not change the shared prompt item.
                var newModel = new DashboardTypeViewCellModel(item);
                // By default the label is the creation date in month/day/year form. An order with
                // a custom name replaces it below.
                newModel.TextOverride = "CREATED " + header.Created.ToString("MM/dd/yyyy");
                newModel.Header = header;

                // This is an exact type check, so subclasses of Order get neither item counts nor
                // a custom name.
                if (header.GetType() == typeof(Order))
                {
                    Order order = header as Order;
                    // Only items not marked deleted are counted. For example, three items with one
                    // deleted give 2.
                    var itemCount = (header as Order).All().Count(x => x.Deleted == false);
                    // Fractional quantities are summed then truncated, e.g. 1.5 + 2.25 gives 3.
                    var quantitySum = (int)((header as Order).All().Where(x => x.Deleted == false).Sum(x => x.Qty));
                    newModel.ItemCount = itemCount;
                    newModel.QuantitySum = quantitySum;

                    OrderHeaderHelper helper = new OrderHeaderHelper(order);
                    if (order.ParameterReader.HasCustomName)
                    {
                        newModel.TextOverride = helper.CustomName;
                    }
                }

                var button = new DashboardTypeButton();
                button.BindingContext = newModel;
                // All buttons share one ItemTappedCommand, and itemTappedMethod tells them apart
                // by the model it receives.
                button.Command = ItemTappedCommand;

                this.gridButtons.Children.Add(button);

                // Two buttons per row in order: index 0 at row 0 col 0, 1 at row 0 col 1, 2 at row
                // 1 col 0.
                int row = (i / 2);
                int col = (i % 2);

                // Spans of 1 keep each button in a single cell, so neighbouring buttons never
                // overlap.
                Grid.SetRow(button, row);
                Grid.SetRowSpan(button, 1);
                Grid.SetColumn(button, col);
                Grid.SetColumnSpan(button, 1);

                // Counts only the buttons added, so skipped headers leave no gaps.
                i++;
            }
        }
        #endregion
    }
}
