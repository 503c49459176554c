/*
 * Opens the screen for an order after checking connectivity. When the order's parameters are
 * updatable, it first refreshes them from the server and saves the order. It then picks a view: a
 * browse list for browse-type headers, a dashboard when the home screen setting is "dashboard", or
 * the standard order view from OrderViewFactory. The last two may first add missing initial items
 * found through a server search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using Shared.Connectivity;
using Shared.Controls.Pages;
using Shared.Delegates;
using Shared.General;
using Shared.Helpers;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Enums;
using Shared.Ordering.Headers;
using Shared.Ordering.Services;
using Shared.Setup;
using Shared.Views.Instructions;
using Shared.Views.Items;
using Shared.Views.Ordering.Factories;
using Shared.WebApi;
using Shared.WebApi.Objects;
using Xamarin.Forms;
using Filter = Shared.WebApi.Objects.Filter;
using Shared.Views.Dashboards;

namespace Shared.Ordering.Starters
{
    public class OrderStarter
    {
        protected INavigation navigation;
        protected Order order;
        protected Settings settings;
        /// <summary>
        /// Set by Start and read by refreshInitialItems, which skips the item refresh when it is
        /// true.
        /// </summary>
        private bool onCreation;

        public OrderStarter(INavigation navigation, Settings settings, Order order)
        {
            this.navigation = navigation;
            this.order = order;
            this.settings = settings;
        }

        /// <summary>
        /// Being async void, callers cannot await it or see its exceptions. It returns without
        /// navigating if the connection check fails.
        /// </summary>
        public virtual async void Start(bool onCreation)
        {
            this.onCreation = onCreation;

            if (!await ConnectionV2.AssessAndAlert(true, false, true)) return;
            await ShowOrderView();
        }

        public async Task ShowOrderView()
        {
            // The parameter reader is rebuilt from the fetched parameters, so the header-type and
            // filter checks below use the updated values.
            if (order.ParameterReader.UpdatableParams)
            {
                await LoadingPage.Show("Updating parameters...");
                var api = new WebApiOrder(settings);
                var response = await api.Parameters(settings.User, order.Customers, order.Types);
                order.Parameters = response.Parameters;
                order.Totals = response.Totals;
                order.Startups = response.Startups;
                order.Shortcuts = response.Shortcuts;
                order.DashboardItems = response.DashboardItems;
                order.ParameterReader = new ParameterReader(order.Parameters);
                order.Save(true);
                await LoadingPage.Hide();
            }

            var settingsReader = new SettingsReader(settings);

            if (order.ParameterReader.TypeOfHeader == TypeOfHeader.Browse)
            {
                await LoadingPage.Show("Loading items...");
                // The initial items filter becomes the browse keywords.
                var itemRequestParameters = new BrowseRequestParameters();
                itemRequestParameters.Keywords = new List<string>();
                itemRequestParameters.Keywords.AddRange(order.ParameterReader.InitialItemsFilter);

                var api = new WebApiItem(settings);
                BrowsableItems browsableItems = null;

                var itemResponse = await api.Browse(settings.User, order, itemRequestParameters);
                if (itemResponse != null)
                {
                    browsableItems = itemResponse.BrowsableItems;
                }

                // A null response or null item set becomes an empty set, so the browse view still
                // opens.
                if (browsableItems == null)
                {
                    browsableItems = new BrowsableItems();
                }

                MOBIContentPage itemBrowseView = new ItemBrowseView(order, browsableItems);
                await navigation.PushAsync(itemBrowseView, false);
                // The loading page is hidden only after the view has been pushed.
                await LoadingPage.Hide();
            }
            else if (settingsReader.HomeScreen == "dashboard")
            {
                await refreshInitialItems(order);

                // Create view for main screen
                MOBIContentPage dashboardView = new OrderDashboardView(order, null);
                await navigation.PushAsync(dashboardView, false);
            }
            else
            {
                await refreshInitialItems(order);

                // Create view for main screen
                MOBIContentPage orderView = OrderViewFactory.Create(order);
                await navigation.PushAsync(orderView, false);
            }
        }

        /// <summary>
        /// Skipped on creation or when RefreshInitialItems is off. An empty filter shows and hides
        /// the loading page without a server call.
        /// </summary>
        private async Task refreshInitialItems(Order order)
        {
            if (onCreation) return;
            if (!order.ParameterReader.RefreshInitialItems) return;

            await LoadingPage.Show("refreshing item set");
            var itemNumbers = order.ParameterReader.InitialItemsFilter;
            if (itemNumbers.Length > 0)
            {
                var list = new List<Category>();
                foreach (var itemNumber in itemNumbers)
                {
                    // Each filter entry becomes a category ID used for the search.
                    list.Add(new Category {ID = itemNumber});
                }

                var filter =new Filter(list);
                var api = new WebApiItem(settings);
                var response = await api.Search(settings.User, order, filter, "");
                
                var items = order.All();
                foreach (var detail in response.ItemDetails)
                {
                    // Items already on the order, matched by Number, are left as they are; only
                    // new ones are created and saved.
                    if (!items.Any(x => x.Number == detail.Number))
                    {
                        var item = new Item(order, detail.Number);
                        // Every new item takes the last category's ID; for a filter of "A" and
                        // "B", each gets ListId "B".
                        item.ListId = list.LastOrDefault().ID;
                        item.ApplyDetails(detail);
                        order.Add(item);
                        item.Save(true);
                    }
                }
            }
            await LoadingPage.Hide();
        }
    }
}
