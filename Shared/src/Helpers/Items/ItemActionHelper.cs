/*
 * Opens a list of related items for a tile action and saves the current item when that list
 * closes. ShowItems is async void, so callers cannot await it; it shows a loading page, searches
 * only for the "items" action, pushes the result view and hides the loading page once the push
 * finishes.
 */
using AirServices.DTO.Responses;
using Shared.Controls.Buttons;
using Shared.Delegates;
using Shared.General;
using Shared.ViewPopups.Offline;
using Shared.Views.Items;
using Shared.Setup;
using Shared.WebApi;
using Shared.WebApi.Objects;
using System;
using Xamarin.Forms;
using Shared.Ordering.Headers;
using Shared.Ordering.Elements;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Enums;
using Shared.Ordering.Elements.Auxiliary;

namespace Shared.Helpers.Items
{
    public class ItemActionHelper
    {
        public async void ShowItems(INavigation navigation, Settings settings, Order order, Item item, TileActionViewModel model, Delegates.Delegates.OnBackDelegate onBack = null)
        {

            await LoadingPage.Show("retrieving items...");

            var action = model.TileAction;

            Filter filter = new Filter();

            filter.Categories.Add(new Category(action.Property));

            // The "lists" action, like any other action value, does nothing beyond showing and
            // hiding the loading page.
            if(action.Action == "lists")
            {

            } else if(action.Action == "items")
            {
                WebApiItem api = new WebApiItem(settings);

                ItemSearchResponseRev response = await api.Search(settings.User, order, filter, "");

                // The tile's text serves as both the ID and the description of the category handed
                // to the view.
                Category c = new Category();
                c.ID = model.Text;
                c.Description = model.Text;

                if (response.ItemDetails != null)
                {
                    // The item the action was opened from is removed from the results by its
                    // number.
                    response.ItemDetails.RemoveAll(x => x.Number == item.Number);
                }

                

                ItemActionListView view = new ItemActionListView(order, c, action, response.ItemSetDisplay, response.ItemDetails);
                view.OnDone = delegate (object o) 
                {
                    updateActionItem(item);
                    onBack?.Invoke();
                };
                view.OnBack = delegate 
                {
                    updateActionItem(item);
                    onBack?.Invoke();
                };

                await navigation.PushAsync(view, false);

            }

            await LoadingPage.Hide();
        }

        private void updateActionItem(Item item)
        {
            // Only items with a positive ID are stamped and saved; OnDone and OnBack both come
            // here before the caller's onBack.
            if(item.ID > 0)
            {
                item.Modified = DateTime.Now;
                item.Save(true);
            }
        }
    }
}
