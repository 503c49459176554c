/*
 * Runs a text search for items in an order. The search command calls searchMethod, which sends the
 * text to WebApiItem.Browse inside a wait screen and pushes an ItemBrowseView when results come
 * back. Going back calls OnDone with null before the base back handling, and the search text is
 * cleared each time the view appears.
 */
using System;
using AirServices.DTO.Responses;
using Shared.Commands;
using Shared.Delegates;
using Shared.Ordering.Headers;
using Shared.ViewModels.Base;
using Shared.Views.Items;
using Shared.WebApi;
using Shared.WebApi.Objects;
using Xamarin.Forms;

namespace Shared.ViewModels.Items
{
    public class ItemBrowseSearchViewModel : BaseViewModel
    {
        public string SearchText { get; set; }
        public TapCommand SearchCommand { get; set; }

        public Delegates.Delegates.OnDoneDelegate OnDone;

        Order order;

        public ItemBrowseSearchViewModel(INavigation navigation, Order order) : base(navigation)
        {
            this.order = order;
            SearchCommand = new TapCommand(searchMethod, 1000);
        }

        public override void ViewAppearing(bool firstApperance)
        {
            base.ViewAppearing(firstApperance);

            // The text is reset on every appearance, including a return from the results view.
            // NotifyPropertyChanged is needed because the auto-property raises no change event
            // itself.
            SearchText = "";
            NotifyPropertyChanged("SearchText");
        }

        async void searchMethod()
        {
            // Null or empty text does nothing, so no wait screen and no request.
            if(!string.IsNullOrEmpty(SearchText))
            {
                await ShowWaitScreen("retrieving items...");

                var parameters = new BrowseRequestParameters();
                parameters.Text = SearchText;
                var api = new WebApiItem(settings);

                var response = await api.Browse(settings.User, order, parameters);
                // When the response or its list is null, nothing is pushed, but the wait screen is
                // still hidden.
                if(response != null && response.BrowsableItems != null)
                {
                    var view = new ItemBrowseView(order, response.BrowsableItems);
                    await navigation.PushAsync(view, false);
                }

                await HideWaitScreen();
            }
        }

        public override void BackMethod()
        {
            // The null-conditional call lets back work with no subscriber, and subscribers are
            // notified before the base navigation runs.
            OnDone?.Invoke(null);
            base.BackMethod();
        }

    }
}
