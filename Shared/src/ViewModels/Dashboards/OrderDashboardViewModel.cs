/*
 * Runs an order's dashboard screen. It builds carousel, grid and bottom tiles from the order's
 * dashboard items, and it handles what happens when a tile, the cart button or a slideout menu
 * entry is tapped. The constructor fills the tile collections and the supplied button grid once.
 * ViewAppearing refreshes the cart counts, the header and the per-tile totals each time the page
 * shows. Every tap, whether real or built in code from a parameter, goes through itemTappedMethod.
 * That method checks connectivity, may show the tile's message, then switches on the lowercased
 * action to push a page, print over Bluetooth, or delete the order. Most navigation actions turn
 * off carousel autoplay first, and ViewAppearing turns it back on.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using Shared.Data;
using Shared.Commands;
using Shared.Ordering.Containers;
using Shared.Ordering.Headers;
using Shared.Views.Web;
using Shared.Delegates;
using Shared.Extensions;
using Shared.Helpers.Printing;
using Shared.WebApi.Objects;
using Shared.Connectivity;
using Shared.WebApi;
using Shared.Serializers;
using Shared.ViewCellModels.Dashboards;
using Shared.ViewPopups.Help;
using Shared.Controls.Pages;
using Shared.Controls.Panels;
using Shared.Controls.Buttons;
using Shared.Ordering.Headers.Base;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Factories;
using Shared.ServiceInterfaces;
using Shared.Ordering.Helpers;
using Shared.Helpers.Offline;
using Shared.ViewModels.Base;
using Shared.Views.Items;
using Shared.Views.Help;
using Shared.Dashboard;
using Shared.Views.Totals;
using Shared.Resources;
using Shared.Views.Printing;
using Shared.Views.Ordering.Factories;
using Shared.Views.Sending;
using Shared.Views.Categories;
using Shared.Views.Instructions;
using Shared.Views.Dashboards;

using AirServices.DTO.Responses;
using System.Linq.Expressions;

namespace Shared.ViewModels.Dashboards
{
    /// <summary>
    /// View model for one dashboard level; the root level has no parent view id, and each
    /// sub-dashboard is a new instance whose parent view id is the tapped tile's id.
    /// </summary>
    public class OrderDashboardViewModel : BaseViewModel
    {
        /// <summary>
        /// Set by populateDasboardButtons; while false, the matching row height is 1 instead of
        /// being read from an empty collection.
        /// </summary>
        private bool hasCarouselItems;
        private bool hasBottomItems;
        /// <summary>
        /// Backing field for EnableAutoPlay; it starts false until the first ViewAppearing sets it.
        /// </summary>
        private bool enableAutoPlay;

        /// <summary>
        /// The order the dashboard works on; delete() sets it to null, and ViewAppearing swaps a
        /// deleted order for order.NewInstance().
        /// </summary>
        private Order order;
        private Grid gridButtons;

        /// <summary>
        /// Built once in the constructor from the constructor's order, so it is not rebuilt when
        /// ViewAppearing replaces the order or showCart refreshes its parameters.
        /// </summary>
        private ParameterReader parameterReader;
        /// <summary>
        /// Empty or null on the root dashboard; otherwise the parent id that grid tiles must carry
        /// to be shown here, and a sign for BackMethod that this is a sub-dashboard.
        /// </summary>
        private string currentViewId;

        protected OrderHeaderHelper header;

        /// <summary>
        /// The device display width less 60, for example 1080 - 60 = 1020.
        /// </summary>
        public double CarouselItemWidth
        {
            get
            {
                return DependencyService.Get<IDevice>().DisplayWidth - 60;
            }
        }

        /// <summary>
        /// Tallest carousel tile plus 20; tiles of heights 100 and 140 give 160. It returns 1 when
        /// there are no carousel tiles, because Max() on an empty sequence throws.
        /// </summary>
        public double CarouselRowHeight
        {
            get
            {
                if (hasCarouselItems)
                {
                    return (from x in CarouselItems select x.Height).Max() + 20;
                }
                else
                {
                    return 1;
                }
            }
        }

        public double BottomItemWidth
        {
            get
            {
                return DependencyService.Get<IDevice>().DisplayWidth - 60;
            }
        }

        /// <summary>
        /// Tallest bottom tile plus 20 plus the bottom title height; heights 90 and 110 with a
        /// 30-high title give 110 + 20 + 30 = 160. It returns 1 when there are no bottom tiles.
        /// </summary>
        public double BottomRowHeight
        {
            get
            {
                if (hasBottomItems)
                {
                    return (from x in BottomItems select x.Height).Max() + 20 + BottomTitleParameterHeight;
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// Raises a change notification only when the value really changes; navigation actions set
        /// it false and ViewAppearing sets it true.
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
                    NotifyPropertyChanged("EnableAutoPlay");
                }
            }
        }


        public virtual double CarouselTileSize
        {
            get
            {
                return App.ScreenWidth;
            }
        }

        public Color BackgroundColor
        {
            get
            {
                return parameterReader.DashboardBackcolor;
            }
        }
        public bool HasItemsOnOrder
        {
            get
            {
                return ItemsOnOrder > 0 ? true : false;
            }
        }

        /// <summary>
        /// Counts the order's lines not flagged Deleted; a null order counts as 0.
        /// </summary>
        public int ItemsOnOrder
        {
            get
            {
                if (order == null)
                {
                    return 0;
                }
                else
                {
                    return order.All().Where(x => !x.Deleted).Count();
                }
            }
        }
        /// <summary>
        /// Sums Qty over the lines not flagged Deleted, and the (int) cast drops any fraction of
        /// the total.
        /// </summary>
        public int QuantityInOrder
        {
            get
            {
                if (order == null)
                {
                    return 0;
                }
                else
                {
                    return (int)order.All().Where(x => !x.Deleted).Sum(x => x.Qty);
                }
            }
        }
        /// <summary>
        /// Line count, then total quantity; three lines with quantities 2, 1 and 5 read "3 / 8".
        /// </summary>
        public string CartItemString
        {
            get
            {
                return ItemsOnOrder.ToString() + " / " + QuantityInOrder.ToString();
            }
        }

        /// <summary>
        /// The three cart colour properties swap dark and light resources when the settings are
        /// offline; updateCartColors re-announces them after the offline state changes.
        /// </summary>
        public Color CartBackgroundColor
        {
            get
            {
                return settings.IsOffline ? ResourceContainer.Get<Color>("colorBackgroundDark") : ResourceContainer.Get<Color>("colorBackgroundLight");
            }
        }

        public Color CountBackgroundColor
        {
            get
            {
                return settings.IsOffline ? ResourceContainer.Get<Color>("fontLight") : ResourceContainer.Get<Color>("fontDark");
            }
        }

        public Color CountFontColor
        {
            get
            {
                return settings.IsOffline ? ResourceContainer.Get<Color>("fontDark") : ResourceContainer.Get<Color>("fontLight");
            }
        }

        public ObservableCollection<DashboardViewCellModel> CarouselItems { get; set; } = new ObservableCollection<DashboardViewCellModel>();

        public ObservableCollection<DashboardViewCellModel> Items { get; set; } = new ObservableCollection<DashboardViewCellModel>();

        public ObservableCollection<DashboardViewCellModel> BottomItems { get; set; } = new ObservableCollection<DashboardViewCellModel>();

        /// <summary>
        /// Returns the current order, so it is null after delete(); the print actions read the
        /// order through this property.
        /// </summary>
        public override object PrintableObject { get => order; }

        public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
        {
            get
            {
                var result = new ObservableCollection<HamburgerMenuItem>();

                // A null order gives no Dash3BarOptions, so the default menu is built. A non-empty
                // Dash3BarOptions replaces the whole default menu with
                // comma-separated "title:param" entries. Only the text before the first colon
                // becomes the title and only the text after it becomes the param.
                var dashOptions = order?.ParameterReader.Dash3BarOptions;
                if (string.IsNullOrEmpty(dashOptions))
                {
                    result.Add(new HamburgerMenuItem("HOME"));

                    if (order != null)
                    {
                        var extraOptions = order.DashboardItems.FindAll(x => x.Section == "slideout");
                        if (extraOptions.Count > 0)
                        {
                            result.Add(new HamburgerMenuItem(""));

                            foreach (var item in extraOptions)
                            {
                                result.Add(new HamburgerMenuItem(item.Text));
                            }

                            result.Add(new HamburgerMenuItem(""));
                        }
                        else
                        {
                            result.Add(new HamburgerMenuItem(""));
                        }
                    }

                    result.AddRange(new OfflineOptionHelper(settings).GetHamburgerMenuItems());

                    result.Add(new HamburgerMenuItem("USER SETUP"));
                    result.Add(new HamburgerMenuItem("HELP"));
                    result.Add(new HamburgerMenuItem("REPORT A PROBLEM"));
                }
                else
                {
                    var parts = dashOptions.Split(',');
                    foreach (var part in parts)
                    {
                        var title = "";
                        var param = "";

                        if (part.Contains(':'))
                        {
                            title = part.Split(':')[0];
                            param = part.Split(':')[1];
                        }
                        else
                        {
                            title = part;
                        }

                        result.Add(new HamburgerMenuItem(title, param));
                    }
                }

                return result;
            }
        }


        /// <summary>
        /// Zero when the bottom title has no text, so no space is reserved for it.
        /// </summary>
        public double BottomTitleParameterHeight
        {
            get
            {
                if (string.IsNullOrEmpty(BottomTitleParameters.Text))
                {
                    return 0;
                }
                else
                {
                    return BottomTitleParameters.Height;
                }
            }
        }

        /// <summary>
        /// Deserialized again from the order's BottomCarouselTitle JSON on every read. A parse
        /// failure, a null result or a null order (its exception is caught too) all yield a default
        /// VisualParameters, so callers always get an object.
        /// </summary>
        public DashboardItem.VisualParameters BottomTitleParameters
        {
            get
            {
                DashboardItem.VisualParameters params_ = null;
                try
                {
                    params_ = JSON.Deserialize<DashboardItem.VisualParameters>(order.ParameterReader.BottomCarouselTitle);
                }
                catch
                {
                }

                if (params_ == null)
                {
                    params_ = new DashboardItem.VisualParameters();
                }

                return params_;
            }
        }

        public TapCommand ItemTappedCommand { get; set; }
        public TapCommand CartCommand { get; set; }

        /// <summary>
        /// Shows the most recently added customer's name when the order has any customers;
        /// otherwise it uses the base header.
        /// </summary>
        public override string PrimaryHeaderDisplayString
        {
            get
            {
                if (order != null && order.Customers.Count > 0)
                {
                    return order.Customers.Last().Name;
                }

                return base.PrimaryHeaderDisplayString;
            }
        }

        /// <summary>
        /// Order of precedence: "DASHBOARD" with no order, then the custom header when the
        /// parameters ask for one, then the DashHeader parameter in upper case, then the order type
        /// header.
        /// </summary>
        public override string SecondaryHeaderDisplayString
        {
            get
            {
                if (order == null)
                {
                    return "DASHBOARD";
                }
                else
                {
                    var header = new OrderHeaderHelper(order);

                    if (parameterReader.HasCustomHeader)
                    {
                        return header.CustomHeader;
                    }
                    else
                    {
                        var paramHeader = parameterReader.DashHeader;
                        if (!string.IsNullOrEmpty(paramHeader))
                        {
                            return paramHeader.ToUpper();
                        }
                        else
                        {
                            var orderHeader = new OrderHeaderHelper(order);
                            return orderHeader.TypeHeader;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The order must not be null, because its parameters and dashboard items are read at once.
        /// gridButtons must sit inside a ScrollView, which populateDasboardButtons scrolls to the
        /// top.
        /// </summary>
        public OrderDashboardViewModel(INavigation navigation, Grid gridButtons, Order order, string parentView) : base(navigation)
        {
            currentViewId = parentView;
            this.gridButtons = gridButtons;

            parameterReader = new ParameterReader(order.Parameters);
            this.order = order;

            ItemTappedCommand = new TapCommand(itemTappedMethod, 1000);
            CartCommand = new TapCommand(cartMethod, 1000);

            // Runs without being awaited; the tile collections and grid are filled before the
            // first await inside, and the scroll and notifications follow after it.
            populateDasboardButtons(order.DashboardItems);
        }


        /// <summary>
        /// A sub-dashboard pops only itself, and the root dashboard pops to the navigation root;
        /// both go without animation.
        /// </summary>
        public override void BackMethod()
        {
            if (!string.IsNullOrEmpty(currentViewId))
            {
                navigation.PopAsync(false);
            }
            else
            {
                navigation.PopToRootAsync(false);
            }
        }

        /// <summary>
        /// A sent order leaves the dashboard at once. A deleted order is replaced by a fresh
        /// instance before any totals are read. A null order, for example after delete() set it
        /// to null, also leaves the dashboard at once.
        /// </summary>
        public async override void ViewAppearing(bool firstAppearance)
        {
            // The stop covers both a null order and one already sent, so nothing below reads a
            // missing order.
            if (order == null || order.Sent == true)
            {
                BackMethod();
                return;
            }

            if (order.Deleted)
            {
                order = order.NewInstance();
            }

            EnableAutoPlay = true;

            base.ViewAppearing(firstAppearance);
            NotifyPropertyChanged("HasItemsOnOrder");
            NotifyPropertyChanged("CartItemString");
            NotifyPropertyChanged("SecondaryHeaderDisplayString");

            // Must follow the possible order replacement above so tile counts read the current
            // order's lines.
            refreshDashboardButtonTotals();

            var isFirstTime = firstAppearance;
            if (isFirstTime)
            {
                // On first appearance only, a non-empty InitialItemsAction runs as if a tile with
                // that action had been tapped; the tile has no DashboardParameters, so no message
                // is shown.
                var startupAction = parameterReader.InitialItemsAction;
                if (!string.IsNullOrEmpty(startupAction))
                {
                    var item = new DashboardItem()
                    {
                        Action = startupAction
                    };

                    var virtualCell = new DashboardViewCellModel(item);
                    itemTappedMethod(virtualCell);
                }
            }
        }

        /// <summary>
        /// A slideout entry whose text equals a dashboard item's text runs that item's action like
        /// a tile tap. Any other entry goes to the base handler.
        /// </summary>
        public async override Task SlideoutAction(object obj)
        {
            string text = obj?.ToString() ?? "";

            var slideoutOption = order.DashboardItems.FirstOrDefault(x => x.Text == text);
            if (slideoutOption != null)
            {
                var virtualCell = new DashboardViewCellModel(slideoutOption);
                itemTappedMethod(virtualCell);
                return;
            }

            // The offline flag is read before the base handler runs, so a change made by the menu
            // entry (such as going offline) triggers a cart colour refresh.
            var offline = settings.IsOffline;
            await base.SlideoutAction(obj);
            if (offline != settings.IsOffline)
            {
                updateCartColors();
            }
        }

        private void updateCartColors()
        {
            NotifyPropertyChanged("CartBackgroundColor");
            NotifyPropertyChanged("CountBackgroundColor");
            NotifyPropertyChanged("CountFontColor");
        }

        /// <summary>
        /// Shared by real tile taps, the cart button, slideout entries and the startup action,
        /// which all pass a DashboardViewCellModel; null input does nothing.
        /// </summary>
        private async void itemTappedMethod(object obj)
        {
            if (obj == null)
            {
                return;
            }

            // Stops when the connectivity check fails; the flags passed set how the check alerts.
            if (!await ConnectionV2.AssessAndAlert(true, false, true))
            {
                return;
            }

            var tappedItem = obj as DashboardViewCellModel;
            var item = tappedItem.Item;

            // A tile message with a cancel button can stop the action here; see
            // handleDashboardItemMessage.
            var proceed = await handleDashboardItemMessage(item);
            if (!proceed)
            {
                return;
            }

            // Actions match without regard to case; an action not listed below does nothing.
            var action = item.Action.ToLower();
            switch (action)
            {
                case "sub-dash":
                    {
                        // Opens a new dashboard on the same order whose grid shows only tiles
                        // whose ParentId equals this tile's id.
                        var subDashView = new OrderDashboardView(order, item.DashboardParameters.Id);
                        await navigation.PushAsync(subDashView, false);
                    }
                    break;

                case "back":
                    BackMethod();
                    break;

                case "cart":
                    showCart(false);
                    break;

                // "scan" opens the cart with the camera popup parameter set to "1", and "cart"
                // opens it with "0".
                case "scan":
                    showCart(true);
                    break;

                case "send":
                    showSend();
                    break;

                case "meta":
                    showMeta(item);
                    break;

                case "totals":
                    showTotals();
                    break;

                case "browse":
                    browseItems(item);
                    break;

                case "items":
                    showItems(item);
                    break;

                case "search":
                    showSearch();
                    break;

                case "list":
                    showCategories(item);
                    break;

                case "delete":
                    delete();
                    break;

                case "printtags":
                    // Does nothing unless a label format is configured.
                    if (settings.Bluetooth.LabelFormat != null)
                    {
                        var printingOrder = PrintableObject as Order;

                        await ShowWaitScreen("printing labels...");

                        var name = settings.Bluetooth.PrinterName;
                        // On iOS the printer is addressed by its stored address instead of its
                        // name.
                        if (Device.RuntimePlatform == "iOS")
                        {
                            name = settings.Bluetooth.PrinterAddress;
                        }

                        // Starts at 800 ms between sends; a delay from the order parameters
                        // replaces it, and a failure to read one keeps 800.
                        var delay = 800;
                        try
                        {
                            var reader = new ParameterReader(printingOrder.Parameters);
                            delay = reader.PrintingDelayMillis;
                        }
                        catch
                        {

                        }

                        // Each line that PrintHelper allows gets one label. The line is then
                        // marked printed with the label format's name and saved, so later steps
                        // can tell what was printed and in which format.
                        var items = order.All();
                        foreach (var i in items)
                        {
                            var helper = new PrintHelper(i);
                            if (helper.CanPrintTag())
                            {
                                var data = settings.Bluetooth.LabelFormat.Construct(i);
                                await DependencyService.Get<IBluetooth>().SendData(name, data, delay);

                                i.PrintedLabel = settings.Bluetooth.LabelFormat.Name;
                                i.Printed = true;
                                i.Save(true);
                            }
                        }

                        await HideWaitScreen();
                    }
                    break;

                case "printreceipt":
                    if (settings.Bluetooth.ReceiptFormat != null)
                    {
                        var printingOrder = PrintableObject as Order;

                        await ShowWaitScreen("printing receipt...");

                        var data = settings.Bluetooth.ReceiptFormat.Construct(printingOrder);
                        // Starts at 5000 ms; the order's receipt delay parameter replaces it when
                        // it can be read.
                        var delay = 5000;

                        try
                        {
                            var reader = new ParameterReader(printingOrder.Parameters);
                            delay = reader.PrintingReceiptDelayMillis;
                        }
                        catch
                        {
                        }

                        await DependencyService.Get<IBluetooth>().SendData(settings.Bluetooth.PrinterName, data, delay);
                        await HideWaitScreen();
                    }
                    break;

                case "printsetup":
                    var printSetupView = new PrintSetupView(PrintableObject as Order);
                    navigation.PushAsync(printSetupView, false);
                    break;

                case "pdf":
                    {

                        var webView = new WebPDFView(item.DashboardParameters.Url);
                        navigation.PushAsync(webView, false);
                    }
                    break;

                case "html":
                    {
                        // An "html" tile with no parameters has no URL, so nothing opens.
                        if (item.DashboardParameters == null)
                        {
                            break;
                        }

                        var helpPopup = new ButtonHelpPopup(item.DashboardParameters.Url);
                        PopupNavigation.Instance.PushAsync(helpPopup, false);
                    }
                    break;

                case "help":
                    help();
                    break;
            }
        }

        /// <summary>
        /// Returns whether the tile's action should go on. With no message body it is always true.
        /// Without a cancel label the answer is always true. If MessageDismiss is set, a "Don't
        /// show again" button stores flag "dash_" plus the tile text, and later taps skip the
        /// alert. With a cancel label, pressing it returns false.
        /// </summary>
        private async Task<bool> handleDashboardItemMessage(DashboardItem item)
        {
            var proceed = true;
            if (item.DashboardParameters != null && !string.IsNullOrEmpty(item.DashboardParameters.MessageBody))
            {
                if (string.IsNullOrEmpty(item.DashboardParameters.MessageCancel))
                {
                    if (item.DashboardParameters.MessageDismiss)
                    {
                        var key = "dash_" + item.Text;
                        if (!Flags.Has(key))
                        {
                            if (!await DisplayAlert(item.DashboardParameters.MessageTitle, item.DashboardParameters.MessageBody, item.DashboardParameters.MessageOkay, "Don't show again"))
                            {
                                Flags.Set(key);
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlert(item.DashboardParameters.MessageTitle, item.DashboardParameters.MessageBody, item.DashboardParameters.MessageOkay);
                    }
                }
                else
                {
                    proceed = await DisplayAlert(item.DashboardParameters.MessageTitle, item.DashboardParameters.MessageBody, item.DashboardParameters.MessageOkay, item.DashboardParameters.MessageCancel);
                }
            }

            return proceed;
        }

        public void ShowCart()
        {

        }

        /// <summary>
        /// With no DashCartAction parameter the cart button opens the cart. Otherwise it builds a
        /// tile from DashCartAction and DashCartParameters and runs it through itemTappedMethod, so
        /// the cart button can be bound to any dashboard action.
        /// </summary>
        private void cartMethod()
        {
            var action = parameterReader.DashCartAction;
            if (string.IsNullOrEmpty(action))
            {
                showCart(false);
            }
            else
            {
                var parameters = parameterReader.DashCartParameters;

                var item = new DashboardItem()
                {
                    Action = action,
                    Parameters = parameters
                };

                var tile = new DashboardViewCellModel(item);
                itemTappedMethod(tile);
            }
        }


        private async void help()
        {
            var helpView = new PageHelpView("DASHBOARD");
            await navigation.PushAsync(helpView, false);
        }

        /// <summary>
        /// When the order's parameters are updatable, it first fetches fresh parameters, totals,
        /// startups, shortcuts and dashboard items for the order's customers and types. It rebuilds
        /// the order's ParameterReader and saves before opening the cart.
        /// </summary>
        private async void showCart(bool showCamera)
        {
            if (order.ParameterReader.UpdatableParams)
            {
                await ShowWaitScreen("Updating parameters...");

                WebApiOrder webApiOrder = new WebApiOrder(settings);
                OrderParameterResponseRev response = await webApiOrder.Parameters(settings.User, order.Customers, order.Types);
                order.Parameters = response.Parameters;
                order.Totals = response.Totals;
                order.Startups = response.Startups;
                order.Shortcuts = response.Shortcuts;
                order.DashboardItems = response.DashboardItems;

                order.ParameterReader = new ParameterReader(order.Parameters);
                order.Save(true);

                HideWaitScreen();
            }


            await ShowWaitScreen("loading cart...");

            // Finds the "camera popup" parameter by key without regard to case, adding it if
            // missing. The value "1" or "0" is set before OrderViewFactory builds the cart view.
            var p = order.Parameters.FirstOrDefault(x => x.Key.ToLower() == "camera popup");
            if (p == null)
            {
                p = new Parameter();
                p.Key = "camera popup";
                order.Parameters.Add(p);
            }

            if (showCamera == true)
            {
                p.Value = "1";
            }
            else
            {
                p.Value = "0";
            }


            var view = OrderViewFactory.Create(order);
            await navigation.PushAsync(view, false);

            HideWaitScreen();
        }

        /// <summary>
        /// Sends the tile's Category values as browse keywords; the browse page opens only when the
        /// response and its item list are not null, and the wait screen is hidden either way.
        /// </summary>
        private async void browseItems(DashboardItem item)
        {
            EnableAutoPlay = false;
            await ShowWaitScreen("retrieving items...");

            BrowseRequestParameters browseRequestParameters = new BrowseRequestParameters();
            browseRequestParameters.Keywords = new List<string>(item.DashboardParameters.Category);

            WebApiItem webApiItems = new WebApiItem(settings);
            ItemBrowseResponse itemBrowseResponse = await webApiItems.Browse(settings.User, order, browseRequestParameters);
            if (itemBrowseResponse != null && itemBrowseResponse.BrowsableItems != null)
            {
                ItemBrowseView itemBrowseView = new ItemBrowseView(order, itemBrowseResponse.BrowsableItems);
                await navigation.PushAsync(itemBrowseView, false);
            }

            await HideWaitScreen();
        }

        /// <summary>
        /// Turns each of the tile's category ids into a Category and searches with a filter over
        /// all of them; the page is titled by the last category.
        /// </summary>
        private async void showItems(DashboardItem item)
        {
            EnableAutoPlay = false;
            await ShowWaitScreen("retrieving items...");

            var categories = new List<Category>();
            if (item.DashboardParameters != null)
            {
                foreach (var categoryId in item.DashboardParameters.Category)
                {
                    categories.Add(new Category(categoryId));
                }
            }

            // A tile with no parameters or no category ids closes the wait screen and opens
            // nothing.
            if (categories.Count == 0)
            {
                await HideWaitScreen();
                return;
            }

            {
                var filter = new Filter(categories);

                var webApiItems = new WebApiItem(settings);
                var response = await webApiItems.Search(settings.User, order, filter, "");

                // A tile with no categories returned above, so the list is not empty here.
                var itemView = ItemListViewFactory.Category(order, categories.Last(), filter, response.ItemSetDisplay, response.ItemDetails, null, null, true, true, true);
                await navigation.PushAsync(itemView, false);
            }

            await HideWaitScreen();
        }

        private async void showSearch()
        {
            EnableAutoPlay = false;

            {
                // The BrowseSearch parameter picks the browse-style search page over the plain
                // search list.
                if (order.ParameterReader.BrowseSearch)
                {
                    var browseSearchView = new ItemBrowseSearchView(order);
                    await navigation.PushAsync(browseSearchView);
                }
                else
                { 
                    var searchView = new SearchItemListView(order);
                    await navigation.PushAsync(searchView);
                }
            }
        }

        /// <summary>
        /// Unlike showItems, it goes on with an empty category list when the tile gives none, and
        /// the request is then sent with that empty list.
        /// </summary>
        private async void showCategories(DashboardItem item)
        {
            EnableAutoPlay = false;
            await ShowWaitScreen("retrieving categories...");

            var categories = new List<Category>();
            if (item.DashboardParameters != null)
            {
                foreach (var categoryId in item.DashboardParameters.Category)
                {
                    categories.Add(new Category(categoryId));
                }
            }

            var webApiCategories = new WebApiCategory(settings);
            var response = await webApiCategories.Get(settings.User, order, categories);

            var view = new OrderCategoryView(order, response.CategorySet, response.Categories, categories);
            await navigation.PushAsync(view, false);

            await HideWaitScreen();
        }

        private async void showSend()
        {
            // Does nothing on an empty order. An order still flagged Incomplete is blocked with an
            // alert whose "View Cart" button opens the cart.
            if (ItemsOnOrder > 0)
            {
                if (order.Incomplete == true)
                {
                    var missingInfoMessage = "This order cannot be sent until all requirements are met.\r\n\r\n";
                    missingInfoMessage += "Please review your order instructions for alerts and check for any items flagged in red.";
                    var result = await DisplayAlert("Missing Requirements", missingInfoMessage, "View Cart", "Okay");
                    if (result == true)
                    {
                        showCart(false);
                    }

                    return;
                }

                EnableAutoPlay = false;

                var view = new SendSingleView(order, onBackFromSend);
                await navigation.PushAsync(view, false);
            }
        }

        private void onBackFromSend()
        {

        }

        private async void showTotals()
        {
            EnableAutoPlay = false;
            var view = new OrderTotalView(order);
            await navigation.PushAsync(view, false);
        }

        /// <summary>
        /// A tile with no MetaKey opens the full instructions page. With a MetaKey it opens only
        /// that one instruction's page; an unknown key or a factory that returns no page leaves the
        /// dashboard as it is.
        /// </summary>
        private async void showMeta(DashboardItem dashboarditem)
        {
            var metaKey = "";
            if (dashboarditem.DashboardParameters != null)
            {
                metaKey = dashboarditem.DashboardParameters.MetaKey;
            }

            if (string.IsNullOrEmpty(metaKey))
            {
                EnableAutoPlay = false;
                var view = new InstructionView(order);
                await navigation.PushAsync(view, false);
            }
            else
            {
                var specificInstruction = order.Instructions.FirstOrDefault(x => x.Key == metaKey);
                if (specificInstruction == null)
                {
                    return;
                }

                var instructionFactory = new InstructionViewFactory();
                var page = instructionFactory.Create(order, specificInstruction);
                if (page != null)
                {
                    EnableAutoPlay = false;
                    await navigation.PushAsync(page.Page, false);
                }
            }
        }

        /// <summary>
        /// After confirmation the order is flagged Deleted, saved and removed from HeaderContainer
        /// before the field is cleared. BackMethod then leaves, and any later ViewAppearing sees
        /// the null order and leaves again.
        /// </summary>
        private async void delete()
        {
            var result = await DisplayAlert("Start Over", "Are you sure you want to start over?  Doing so will remove all items from your cart.", "Yes, start over", "No");
            if (result == true)
            {
                EnableAutoPlay = false;

                order.Deleted = true;
                order.Save(true);

                HeaderContainer.Remove(order);
                order = null;

                BackMethod();
            }
        }

        /// <summary>
        /// Sections match without regard to case. Carousel and bottom tiles get the tap command
        /// through their view models, and grid tiles become buttons placed in gridButtons.
        /// </summary>
        private async void populateDasboardButtons(List<DashboardItem> dashboardItems)
        {
            var carouselDashItems = dashboardItems.FindAll(x => x.Section.ToLower() == "carousel");
            if (carouselDashItems.Count > 0)
            {
                hasCarouselItems = true;

                CarouselItems.Clear();
                foreach (var item in carouselDashItems)
                {
                    DashboardViewCellModel viewModel = new DashboardViewCellModel(item);
                    viewModel.itemTappedCommand = ItemTappedCommand;
                    CarouselItems.Add(viewModel);
                }
            }
            else
            {
                hasCarouselItems = false;
            }

            var rowHeights = new Dictionary<int, double>();

            var gridDashItems = dashboardItems.FindAll(x => x.Section.ToLower() == "grid");
            // Clears earlier buttons before adding; rows are added to RowDefinitions without
            // clearing the existing ones.
            gridButtons.Children.Clear();
            foreach (var item in gridDashItems)
            {
                var viewModel = new DashboardViewCellModel(item);

                // Allow for multiple levels
                if (currentViewId != item.DashboardParameters.ParentId)
                {
                    continue;
                }

                View control = null;
                // A Display of "custom" gets a CustomDashboardButton built from the view model;
                // anything else gets a standard DashboardButton bound to it.
                if (item.DashboardParameters.Display.ToLower() == "custom")
                {
                    control = new CustomDashboardButton(viewModel)
                    {
                        Command = ItemTappedCommand
                    };
                }
                else
                {
                    control = new DashboardButton()
                    {
                        BindingContext = viewModel,
                        Command = ItemTappedCommand
                    };
                }

                gridButtons.Children.Add(control);
                Grid.SetRow(control, item.Row);
                Grid.SetRowSpan(control, item.RowSpan);
                Grid.SetColumn(control, item.Column);
                Grid.SetColumnSpan(control, item.ColumnSpan);

                // Keeps the tallest tile per row number: two tiles in row 0 with heights 80 and
                // 120 give row 0 a height of 120.
                if (rowHeights.ContainsKey(item.Row))
                {
                    rowHeights[item.Row] = Math.Max(rowHeights[item.Row], item.Height);
                }
                else
                {
                    rowHeights.Add(item.Row, item.Height);
                }
            }

            // One RowDefinition is added per distinct row number, in the order the rows were first
            // seen among the shown tiles.
            foreach (var key in rowHeights.Keys)
            {
                gridButtons.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(rowHeights[key]) });
            }

            var bottomDashItems = dashboardItems.FindAll(x => x.Section.ToLower() == "bottom");
            if (bottomDashItems.Count > 0)
            {
                hasBottomItems = true;

                BottomItems.Clear();
                foreach (var item in bottomDashItems)
                {
                    DashboardViewCellModel viewModel = new DashboardViewCellModel(item);
                    viewModel.itemTappedCommand = ItemTappedCommand;
                    BottomItems.Add(viewModel);
                }
            }
            else
            {
                hasBottomItems = false;
            }

            // Each rebuild returns the button grid to the top of its enclosing ScrollView.
            var scrollView = (gridButtons.Parent as ScrollView);
            await scrollView.ScrollToAsync(0, 0, false);

            // Re-announces the collections and row heights so the carousel and bottom rows size to
            // the new tiles.
            NotifyPropertyChanged("CarouselItems");
            NotifyPropertyChanged("CarouselRowHeight");

            NotifyPropertyChanged("BottomItems");
            NotifyPropertyChanged("BottomRowHeight");
        }

        /// <summary>
        /// Updates the badge on each grid tile whose action is "items". It counts the order's
        /// non-deleted lines whose details match the tile's first two category ids, and it sums
        /// their quantities.
        /// </summary>
        private void refreshDashboardButtonTotals()
        {
            foreach (var child in gridButtons.Children)
            {
                // Reads each button's BindingContext as the tile's view model.
                var viewModel = child.BindingContext as DashboardViewCellModel;

                var item = viewModel.Item;
                if (item.Action.ToLower() == "items")
                {
                    if (item.DashboardParameters != null)
                    {
                        var categoryIds = item.DashboardParameters.Category;
                        // A missing category id is compared as "", so a tile with the single id
                        // "A" counts lines whose CategoryId1 is "A" and whose CategoryId2 is "".
                        var categoryId1 = categoryIds.Length >= 1 ? categoryIds[0] : "";
                        var categoryId2 = categoryIds.Length >= 2 ? categoryIds[1] : "";

                        var items = order.All().FindAll(x => !x.Deleted && x.Details != null && categoryId1 == x.Details.CategoryId1 && categoryId2 == x.Details.CategoryId2);
                        var itemCount = items.Count;
                        var quantity = (int)items.Sum(x => x.Qty);

                        if (itemCount > 0)
                        {
                            viewModel.ItemCount = itemCount;
                            viewModel.QuantitySum = quantity;
                        }
                        else
                        {
                            viewModel.ItemCount = 0;
                            viewModel.QuantitySum = 0;
                        }

                        // Notified by hand because ItemCountString and HasItems are derived from
                        // the two counts just set.
                        viewModel.NotifyPropertyChanged("ItemCountString");
                        viewModel.NotifyPropertyChanged("HasItems");
                    }
                }
            }
        }
    }
}
