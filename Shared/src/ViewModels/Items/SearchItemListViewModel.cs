/*
 * Runs free-text item searches against the web API for the current order and shows the results in
 * the inherited item list. Back first acts as a clear. With results on screen, it empties both
 * lists, removes unsaved items, blanks the search text and calls RequestFocus. It navigates back
 * only when there are no results.
 */
using System;
using Xamarin.Forms;
using Shared.Ordering.Documents;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Headers;
using Shared.Views.Items;
using Shared.ViewCellModels.Items;
using Shared.WebApi;
using Shared.WebApi.Objects;
using Shared.Ordering.Auxiliary;
using Shared.Commands;
using AirServices.DTO.Responses;
using Shared.Controls.Panels;

namespace Shared.ViewModels.Items
{
    public class SearchItemListViewModel : ItemListViewModel
    {
        public override bool CameraButtonVisible => false;
        public override bool SearchButtonVisible => true;

        public delegate void OnFocusRequestedHandler();
        /// <summary>
        /// Callback invoked after Back clears the results; it is left unset unless assigned from
        /// outside.
        /// </summary>
        public OnFocusRequestedHandler RequestFocus;

        public SearchItemListViewModel(
            INavigation navigation, 
            Order order) : base(navigation, order, null)
        {
        }

        public async override void searchMethod()
        {
            await ShowWaitScreen($"searching for {SearchText}...");
			var itemController = new WebApiItem(settings);
			// No filter is passed, so SearchText alone drives the search.
			var searchResponse = await itemController.Search(settings.User, currentOrder, null, SearchText);
			itemSetDisplay = searchResponse.ItemSetDisplay;
            this.constructItemList(searchResponse.ItemDetails);
            // Passing null notifies every bound property, so the new item set, lists and texts
            // refresh together.
            NotifyPropertyChanged(null);
            await HideWaitScreen();
        }

        public override void BackMethod()
        {
            // allItems decides which path Back takes; after a clear it is empty, so the next Back
            // navigates away.
            if (allItems.Count > 0)
            {
                this.allItems.Clear();
                this.ListItems.Clear();

                this.removeUnsavedItems();
                this.SearchText = "";

                NotifyPropertyChanged(null);
                RequestFocus?.Invoke();
            }
            else
                base.BackMethod();
        }
	}
}
