using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AirServices.DTO.Responses;
using Shared.Controls.Pages;
using Shared.Customization;
using Shared.Data;
using Shared.General;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Containers;
using Shared.Ordering.Enums;
using Shared.Ordering.Headers;
using Shared.Ordering.Starters;
using Shared.Setup;
using Shared.Views.Categories;
using Shared.Views.Items;
using Shared.WebApi;
using Shared.WebApi.Objects;
using Xamarin.Forms;

namespace Shared.Creators.Headers
{
    /// <summary>
    /// Last step of creating an order: loads its instructions, saves it, shows its startup screens
    /// one after the other and then opens it.
    /// </summary>
    public class OrderCreator
    {
        protected INavigation navigation;
        protected Settings settings;
        protected Order order;

        /// <summary>
        /// Startups still to show; null until the order has been set up.
        /// </summary>
        private Queue<Startup> startups;

        public Delegates.Delegates.OnHeaderCreatedDelegate HeaderCreated { get; set; }

        public OrderCreator(INavigation navigation, Settings settings, Order order)
        {
            this.navigation = navigation;
            this.settings = settings;
            this.order = order;
        }

        /// <summary>
        /// Runs the next step; each startup screen calls Next again when it is done. async void,
        /// so callers cannot await it.
        /// </summary>
        public async void Next()
        {
            if (startups == null)
            {
                await create();
                startups = new Queue<Startup>(order.Startups);
            }

            while (startups.Count > 0)
            {
                if (await showStartup(startups.Dequeue()))
                {
                    return;
                }
            }

            start();
        }

        private async Task create()
        {
            await LoadingPage.Show("retrieving instructions...");
            WebApiOrder webApiOrder = new WebApiOrder(settings);
            OrderMetaResponseRev meta = await webApiOrder.Meta(settings.User, order.Customers, order.Types);
            order.Instructions = meta.Instructions ?? new List<Instruction>();

            // A temporary order is only looked at, so it is neither stored nor listed.
            order.Save();
            if (!order.Temporary)
            {
                HeaderContainer.All.Add(order);
            }
            await LoadingPage.Hide();

            HeaderCreated?.Invoke(order);
        }

        /// <summary>
        /// Pushes the startup's screen and returns true; false when there is nothing to show (no
        /// categories, an unknown action, or dismissed earlier by the user).
        /// </summary>
        private async Task<bool> showStartup(Startup startup)
        {
            Startup.StartupParameter parameters = startup.StartupParameters;
            if (parameters.AllowDismissal && Flags.Has(startup.DismissalKey))
            {
                return false;
            }

            List<Category> categories = parameters.Category.Select(x => new Category(x)).ToList();
            if (categories.Count == 0)
            {
                return false;
            }

            int depth = navigation.NavigationStack.Count;
            switch (startup.Action.ToLower())
            {
                case "list":
                case "lists":
                    {
                        await LoadingPage.Show("retrieving lists...");
                        WebApiCategory webApiCategory = new WebApiCategory(settings);
                        CategoryResponseRev lists = await webApiCategory.Get(settings.User, order, categories);
                        await LoadingPage.Hide();

                        StartupCategoryView view = new StartupCategoryView(startup, order, lists.CategorySet, lists.Categories, categories);
                        view.OnDone = (obj) => startupDone(depth);
                        await navigation.PushAsync(view, false);
                        return true;
                    }
                case "items":
                    {
                        await LoadingPage.Show("retrieving " + startup.Label.ToLower() + "...");
                        Filter filter = new Filter(categories);
                        WebApiItem webApiItem = new WebApiItem(settings);
                        ItemSearchResponseRev items = await webApiItem.Search(settings.User, order, filter);
                        await LoadingPage.Hide();

                        MOBIContentPage page = ItemListViewFactory.Startup(startup, categories.Last(), filter, order, items.ItemSetDisplay, items.ItemDetails,
                            (obj) => startupDone(depth), parameters.AllowDismissal, startup.DismissalKey);
                        await navigation.PushAsync(page, false);
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// Takes the startup screens (a category screen may have opened more) off the stack before
        /// going on.
        /// </summary>
        private async void startupDone(int depth)
        {
            while (navigation.NavigationStack.Count > depth + 1)
            {
                navigation.RemovePage(navigation.NavigationStack[depth]);
            }
            if (navigation.NavigationStack.Count > depth)
            {
                await navigation.PopAsync(false);
            }
            Next();
        }

        /// <summary>
        /// A customizer's starter wins; otherwise the starter for the kind of order.
        /// </summary>
        protected virtual void start()
        {
            ICustomStarter customStarter = App.Customizer?.GetStarter(navigation, settings, order);
            if (customStarter != null)
            {
                customStarter.Start(true);
                return;
            }

            if (order.ParameterReader.TypeOfHeader == TypeOfHeader.CheckIn)
            {
                new CheckInStarter(navigation, settings, order).Start(true);
            }
            else
            {
                new OrderStarter(navigation, settings, order).Start(true);
            }
        }
    }
}
