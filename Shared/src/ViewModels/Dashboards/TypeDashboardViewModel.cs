/*
 * Runs a dashboard for one TypePrompt, where the user picks an order type for the architect's last
 * customer. The constructor sorts the prompt's items into carousel, grid and bottom sections. Grid
 * items become buttons placed directly into the Grid the view supplies. Every item gets counts of
 * lines and quantity already on open orders for its type value. All taps go through one TapCommand
 * and branch on the item's action. Choosing a type replaces any earlier choice for this prompt's
 * key on the shared HeaderArchitect. It then either opens an existing order through
 * OrderTypeHelper or continues with HeaderCreator. Carousel auto-play runs only while the page is
 * showing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Shared.Setup;
using System.Threading.Tasks;
using Shared.Extensions;
using Shared.Commands;
using Shared.Ordering.Headers.Architects;
using Shared.ViewCellModels.Dashboards;
using System;
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Base;
using Shared.Ordering.Helpers;
using Shared.ViewPopups.Help;
using Rg.Plugins.Popup.Services;
using Shared.Delegates;
using Shared.Views.Sending;
using Shared.Controls.Panels;
using Shared.Ordering.Containers;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Creators;
using Shared.Helpers.Offline;
using Shared.WebApi.Objects;
using Shared.ServiceInterfaces;
using Shared.Views.Help;
using Shared.ViewModels.Base;

namespace Shared.ViewModels.Dashboards
{
    public class TypeDashboardViewModel : BaseViewModel
    {
        /// <summary>
        /// These two flags are set during population and decide the section row heights; an empty
        /// section gets height 1.
        /// </summary>
        private bool hasCarouselItems = false;
        private bool hasBottomItems = false;
        private bool enableAutoPlay;
        /// <summary>
        /// Supplied by the view and filled in code; its Parent must be a ScrollView, because
        /// population scrolls it back to the top.
        /// </summary>
        private Grid gridButtons;
        private HeaderArchitect architect;
        private TypePrompt prompt;

        private Delegates.Delegates.OnHeaderCreatedDelegate onHeaderCreated;
        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        private DateTime lastConnectivityCheck;

        public double CarouselItemWidth => DependencyService.Get<IDevice>().DisplayWidth - 60;
        /// <summary>
        /// Tallest carousel item plus 20, but never under 140. E.g. heights 100 and 150 give 170, a
        /// single item of 80 gives 140, and no items give 1.
        /// </summary>
        public double CarouselRowHeight
        {
            get
            {
                if (hasCarouselItems)
                {
                    return Math.Max(CarouselItems.Max(x => x.Height) + 20, 140);
                }
                else
                {
                    return 1;
                }
            }
        }
        public double BackRowHeight => BackButtonVisible ? 60 : 20;
        /// <summary>
        /// The back row shows only once the architect holds at least one chosen type; a null
        /// architect also hides it.
        /// </summary>
        public bool BackButtonVisible => architect == null ? false : architect.Types.Count > 0 ? true : false;

        public double BottomItemWidth => DependencyService.Get<IDevice>().DisplayWidth - 60;
        /// <summary>
        /// Same rule as CarouselRowHeight, applied to the bottom items.
        /// </summary>
        public double BottomRowHeight
        {
            get
            {
                if (hasBottomItems)
                {
                    return Math.Max(BottomItems.Max(x => x.Height) + 20, 140);
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// Notifies only on a real change; ViewAppearing and ViewDisappearing switch it.
        /// </summary>
        public bool EnableAutoPlay
        {
            get
            {
                return enableAutoPlay;
            }
            set
            {
                if (enableAutoPlay != value)
                {
                    enableAutoPlay = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Builds a new list on every read, with the OfflineOptionHelper entries inserted between
        /// the first two items and the setup and help entries.
        /// </summary>
        public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
        {
            get
            {
                ObservableCollection<HamburgerMenuItem> hamburgerMenuItems = new ObservableCollection<HamburgerMenuItem>();

                hamburgerMenuItems.Add(new HamburgerMenuItem("HOME", ""));
                hamburgerMenuItems.Add(new HamburgerMenuItem("", ""));

                hamburgerMenuItems.AddRange(new OfflineOptionHelper(settings).GetHamburgerMenuItems());

                hamburgerMenuItems.Add(new HamburgerMenuItem("USER SETUP", ""));
                hamburgerMenuItems.Add(new HamburgerMenuItem("HELP", ""));
                hamburgerMenuItems.Add(new HamburgerMenuItem("REPORT A PROBLEM", ""));

                return hamburgerMenuItems;
            }
        }

        public virtual double CarouselTileSize => App.ScreenWidth;

        public ObservableCollection<DashboardTypeViewCellModel> CarouselItems { get; set; } = new ObservableCollection<DashboardTypeViewCellModel>();

        public ObservableCollection<DashboardTypeViewCellModel> Items { get; set; } = new ObservableCollection<DashboardTypeViewCellModel>();

        public ObservableCollection<DashboardTypeViewCellModel> BottomItems { get; set; } = new ObservableCollection<DashboardTypeViewCellModel>();

        public Commands.TapCommand ItemTappedCommand { get; set; }

        /// <summary>
        /// Prefers the prompt's own header text, then the name of the architect's last customer,
        /// then the base text.
        /// </summary>
        public override string PrimaryHeaderDisplayString
        {
            get
            {
                if (prompt != null && !string.IsNullOrEmpty(prompt.Header))
                {
                    return prompt.Header;
                }
                else
                {
                    if (architect.Customers.Count > 0)
                    {
                        return architect.Customers.Last().Name;
                    }
                    else
                    {
                        return base.PrimaryHeaderDisplayString;
                    }
                }
            }
        }
        public override string SecondaryHeaderDisplayString => prompt != null ? prompt.Description : "DASHBOARD";

        public TypeDashboardViewModel(INavigation navigation, Grid gridButtons, HeaderArchitect architect, TypePrompt prompt, Delegates.Delegates.OnHeaderCreatedDelegate onHeaderCreated) : base(navigation)
        {
            this.prompt = prompt;
            this.architect = architect;
            this.gridButtons = gridButtons;
            this.onHeaderCreated = onHeaderCreated;

            ItemTappedCommand = new TapCommand(itemTappedMethod, 1000);

            populateDasboardButtons();
        }

        public async override void ViewAppearing(bool firstAppearance)
        {
            // The base runs first; auto-play is turned on only after it returns.
            base.ViewAppearing(firstAppearance);

            EnableAutoPlay = true;
        }

        public override void ViewDisappearing()
        {
            // Auto-play is stopped before the base handles disappearing, the reverse of the order
            // in ViewAppearing.
            EnableAutoPlay = false;

            base.ViewDisappearing();
        }

        public async override Task SlideoutAction(object obj)
        {
            await base.SlideoutAction(obj);
        }

        /// <summary>
        /// The action is lowercased before matching, so "Type" and "type" both work. Actions not
        /// listed are ignored. An "html" item with no DashboardParameters does nothing.
        /// </summary>
        private void itemTappedMethod(object obj)
        {
            if (obj != null)
            {
                var viewModel = obj as DashboardTypeViewCellModel;
                var item = viewModel.Item;

                switch (item.Action.ToLower())
                {
                    case "back":
                        {
                            BackMethod();
                            break;
                        }
                    case "type":
                        {
                            // Passes the TypePromptItem itself, which proceedWithType casts back.
                            proceedWithType(item);
                            break;
                        }
                    case "send":
                        {
                            sendMethod();
                            break;
                        }
                    case "html":
                        {
                            if (item.DashboardParameters != null)
                            {
                                ButtonHelpPopup popup = new ButtonHelpPopup(item.DashboardParameters.Url);

                                PopupNavigation.Instance.PushAsync(popup, false);
                            }
                            break;
                        }
                    case "help":
                        {
                            help();
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Drops this prompt's type and any later ones from the architect, and marks the type step
        /// not done so it is asked again.
        /// </summary>
        public override void BackMethod()
        {
            removeExistingFromArchitect();

            architect.TypePromptCompleted = false;
            navigation.PopAsync(false);
        }

        private async void help()
        {
            PageHelpView view = new PageHelpView("TYPE DASHBOARD");
            await navigation.PushAsync(view, false);
        }

        /// <summary>
        /// Gathers every unsent, undeleted, exact-type Order whose customers match the architect's
        /// last customer. When a prompt is present, only orders carrying a type with this prompt's
        /// key are kept; the list then opens in SelectView.
        /// </summary>
        private void sendMethod()
        {
            List<Header> all = new List<Header>();

            foreach (var header in HeaderContainer.All)
            {
                if (!header.Sent && !header.Deleted && header.GetType() == typeof(Order) && header.HasCustomerLike(architect.Customers.Last()))
                {
                    if (prompt == null || header.Types.Any(x => x.Key == prompt.Key))
                    {
                        all.Add(header);
                    }
                }
            }

            SelectView view = new SelectView(all, null);

            navigation.PushAsync(view, false);
        }

        /// <summary>
        /// Keeps the chosen types that come before the first one with this prompt's key, and drops
        /// that type and all later ones. E.g. keys A, B, C with prompt key B leave [A]. If the key
        /// is absent, every type is kept. The architect gets a new list object.
        /// </summary>
        private void removeExistingFromArchitect()
        {
            List<Shared.Ordering.Auxiliary.Type> types = new List<Shared.Ordering.Auxiliary.Type>();

            bool shouldAdd = true;
            foreach (var type in architect.Types)
            {
                if (type.Key == prompt.Key)
                {
                    shouldAdd = false;
                }

                if (shouldAdd)
                {
                    types.Add(type);
                }
            }

            architect.Types = types;
        }

        /// <summary>
        /// Clears any earlier choice for this prompt first, so the new type is the last in the list
        /// and is the one OrderTypeHelper receives.
        /// </summary>
        private async void proceedWithType(object obj)
        {
            if (obj != null)
            {
                removeExistingFromArchitect();

                var promptItem = obj as TypePromptItem;
                architect.Types.Add(new Shared.Ordering.Auxiliary.Type(prompt.Key, promptItem.Abbrev, promptItem.Description, promptItem.AllowOnlyOne, promptItem));

                // An item with children leaves the type step open, so a further type prompt can
                // follow.
                if (!promptItem.HasChildren)
                {
                    architect.TypePromptCompleted = true;
                }

                // These flags are reset so the order-selection and parameter steps read as not
                // done for the new type.
                architect.OrderSelectCompleted = false;
                architect.ParametersCompleted = false;

                OrderTypeHelper orderTypeHelper = new OrderTypeHelper(architect.Customers.LastOrDefault(), architect.Types.LastOrDefault(), settings);
                // OrderTypeHelper is told not to show its alert before navigating. When
                // UseExisting is true it handles navigation, and HeaderCreator is skipped.
                orderTypeHelper.ShowAlertBeforeNavigating = false;

                if (orderTypeHelper.UseExisting())
                {
                    orderTypeHelper.Navigate(navigation);
                }
                else
                {
                    proceedWithHeaderCreator();
                }
            }
        }

        private void proceedWithHeaderCreator()
        {
            HeaderCreator creator = new HeaderCreator(navigation, settings, architect, onHeaderCreated);
            creator.Next();
        }

        /// <summary>
        /// Returns zeros unless the action is exactly "type". Unlike tap handling, this check is
        /// case-sensitive. Otherwise it totals over open, exact-type Orders for the last customer
        /// that carry this prompt's key with the item's Abbrev. E.g. two such orders with 3 and 2
        /// undeleted lines, of quantity 4 and 6, give itemCount 5 and quantitySum 10.
        /// </summary>
        private void getCountForType(TypePromptItem promptItem, out int itemCount, out int quantitySum)
        {
            itemCount = 0;
            quantitySum = 0;

            if (promptItem.Action != "type")
            {
                return;
            }

            foreach (var header in HeaderContainer.All)
            {
                if (!header.Sent && !header.Deleted && header.GetType() == typeof(Order) && header.HasCustomerLike(architect.Customers.Last()))
                {
                    if (header.Types.Any(x => x.Key == prompt.Key && x.Value == promptItem.Abbrev))
                    {
                        Order order = (Order)header;

                        itemCount += order.All().Where(x => !x.Deleted).Count();
                        quantitySum += (int)order.All().Where(x => !x.Deleted).Sum(x => x.Qty);
                    }
                }
            }
        }

        /// <summary>
        /// Called from the constructor and not awaited, so the scroll and property notifications at
        /// the end run after the await finishes. Sections are matched case-insensitively. Any item
        /// with no children is forced to AllowOnlyOne before its cell model is built.
        /// </summary>
        private async void populateDasboardButtons()
        {
            var loadCarousel = prompt.Items.FindAll(x => x.Section.ToLower() == "carousel");

            if (loadCarousel.Count > 0)
            {
                hasCarouselItems = true;

                CarouselItems.Clear();

                foreach (var promptItem in loadCarousel)
                {
                    if (!promptItem.HasChildren)
                    {
                        promptItem.AllowOnlyOne = true;
                    }

                    DashboardTypeViewCellModel item = new DashboardTypeViewCellModel(promptItem);
                    // Carousel and bottom cells carry the tap command in their model. Grid buttons
                    // get it on the button instead.
                    item.itemTappedCommand = ItemTappedCommand;

                    int itemCount = 0;
                    int quantitySum = 0;

                    getCountForType(promptItem, out itemCount, out quantitySum);

                    item.ItemCount = itemCount;
                    item.QuantitySum = quantitySum;

                    CarouselItems.Add(item);
                }
            }
            else
            {
                hasCarouselItems = false;
            }

            // Maps each grid row index to the tallest item height placed in that row.
            Dictionary<int, double> rows = new Dictionary<int, double>();

            var loadgrid = prompt.Items.FindAll(x => x.Section.ToLower() == "grid");

            // Only the children are cleared here; the row definitions added below are appended to
            // any already present.
            gridButtons.Children.Clear();

            foreach (var promptItem in loadgrid)
            {
                if (!promptItem.HasChildren)
                {
                    promptItem.AllowOnlyOne = true;
                }

                DashboardTypeViewCellModel item = new DashboardTypeViewCellModel(promptItem);

                int itemCount = 0;
                int quantitySum = 0;

                getCountForType(promptItem, out itemCount, out quantitySum);

                item.ItemCount = itemCount;
                item.QuantitySum = quantitySum;

                View view = null;

                // A Display of "custom" in any letter case gives a CustomDashboardButton, and
                // anything else gives the standard button.
                if (promptItem.DashboardParameters.Display.ToLower() == "custom")
                {
                    view = new Shared.Controls.Buttons.CustomDashboardButton(item) { Command = ItemTappedCommand };
                }
                else
                {
                    view = new Shared.Controls.Buttons.DashboardTypeButton() { BindingContext = item, Command = ItemTappedCommand };
                }

                gridButtons.Children.Add(view);

                Grid.SetRow(view, promptItem.Row);
                Grid.SetRowSpan(view, promptItem.RowSpan);
                Grid.SetColumn(view, promptItem.Column);
                Grid.SetColumnSpan(view, promptItem.ColumnSpan);

                if (rows.ContainsKey(promptItem.Row))
                {
                    // E.g. items of height 80 and 120 in row 1 leave 120 for that row.
                    rows[promptItem.Row] = Math.Max(rows[promptItem.Row], promptItem.Height);
                }
                else
                {
                    rows.Add(promptItem.Row, promptItem.Height);
                }
            }

            // One definition is appended per distinct Row value, in the dictionary's key order.
            foreach (var row in rows.Keys)
            {
                gridButtons.RowDefinitions.Add(new RowDefinition
                {
                    Height = rows[row]
                });
            }

            var loadBottom = prompt.Items.FindAll(x => x.Section.ToLower() == "bottom");

            if (loadBottom.Count > 0)
            {
                hasBottomItems = true;

                BottomItems.Clear();

                foreach (var promptItem in loadBottom)
                {
                    if (!promptItem.HasChildren)
                    {
                        promptItem.AllowOnlyOne = true;
                    }

                    DashboardTypeViewCellModel item = new DashboardTypeViewCellModel(promptItem);
                    item.itemTappedCommand = ItemTappedCommand;

                    int itemCount = 0;
                    int quantitySum = 0;

                    getCountForType(promptItem, out itemCount, out quantitySum);

                    item.ItemCount = itemCount;
                    item.QuantitySum = quantitySum;

                    BottomItems.Add(item);
                }
            }
            else
            {
                hasBottomItems = false;
            }

            // Returns the scroll position to the top once the grid has been rebuilt.
            await (gridButtons.Parent as ScrollView).ScrollToAsync(0, 0, false);

            // The collections are filled in place and the row heights depend on the flags set
            // above, so bindings are refreshed explicitly.
            NotifyPropertyChanged(nameof(CarouselItems));
            NotifyPropertyChanged(nameof(CarouselRowHeight));
            NotifyPropertyChanged(nameof(BottomItems));
            NotifyPropertyChanged(nameof(BottomRowHeight));
        }
    }
}
