using AirServices.DTO.Responses;
using Shared.Connectivity;
using Shared.Controls.Pages;
using Shared.General;
using Shared.Ordering.Headers;
using Shared.Setup;
using Shared.Views.CheckIn;
using Shared.Views.Ordering.Factories;
using Shared.WebApi;
using Xamarin.Forms;

namespace Shared.Ordering.Starters
{
    /// <summary>
    /// Opens a check-in order: asks the server for the first filter level (the packages) and
    /// shows it, or the order screen when there is nothing to filter by.
    /// </summary>
    public class CheckInStarter : OrderStarter
    {
        public CheckInStarter(INavigation navigation, Settings settings, Order order) : base(navigation, settings, order)
        {
        }

        /// <summary>
        /// Stops quietly when the connection check fails, since filters are only online.
        /// </summary>
        public override async void Start(bool onCreation)
        {
            if (!await ConnectionV2.AssessAndAlert(true, false, true)) return;

            await LoadingPage.Show("loading filters...");
            WebApiOrder api = new WebApiOrder(settings);
            CheckInFilterResponse response = await api.CheckInFilter(settings.User, order.Customers, order.Types);
            await LoadingPage.Hide();

            MOBIContentPage page;
            if (response.Populated)
            {
                page = new CheckInFilterView(order, response.Filter);
            }
            else
            {
                page = OrderViewFactory.Create(order);
            }
            await navigation.PushAsync(page, false);
        }
    }
}
