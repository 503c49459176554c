/*
 * Category browsing used while editing an order. Drilling into subcategories pushes another
 * OrderCategoryView with the extended path and the same OnDone, so every level reports to one
 * handler. A leaf category opens an item list built by ItemListViewFactory.Category, which also
 * receives OnDone. Back closes the popup and then calls OnBack. After a bulk add, the user chooses
 * between returning to the order and staying.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;

using Shared.ViewModels.Categories;
using Shared.Commands;
using Shared.Views.Categories;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.WebApi.Objects;
using Shared.Views.Items;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Controls.Pages;
using static Shared.Delegates.Delegates;

namespace Shared.ViewModels.Categories
{
    public class OrderCategoryViewModel : CategoryViewModel
    {
        public OnBackDelegate OnBack;
        public OnDoneDelegate OnDone;

        /// <summary>
        /// Shows the first customer's display name when the order has any customers, otherwise the
        /// base header.
        /// </summary>
        public override string PrimaryHeaderDisplayString { get { if (order.Customers.Count > 0) { return order.Customers[0].DisplayName; } else { return base.PrimaryHeaderDisplayString; } } }
        public override string SecondaryHeaderDisplayString { get { return settingsReader.LabelLists; } }

        #region CONSTRUCTOR

        public OrderCategoryViewModel(INavigation navigation, Order order, CategorySet categorySet, List<Category> categories, List<Category> previous = null) : base(navigation, order, categorySet, categories, previous)
        { }

        #endregion

        #region CLASS METHODS

        protected override async Task showNextCategoryScreen(CategorySet set, List<Category> categories, List<Category> newSequence)
        {
            OrderCategoryView view = new OrderCategoryView(order, set, categories, newSequence);
            // Passing OnDone on keeps one done handler for the whole chain of nested screens.
            view.OnDone = OnDone;

            await navigation.PushAsync(view, false);
        }

        protected override async Task showItemListScreen(Category category, Filter filter, ItemSetDisplay itemSetDisplay, List<ItemDetail> itemDetails)
        {
            MOBIContentPage view = ItemListViewFactory.Category(order, category, filter, itemSetDisplay, itemDetails, OnDone, null, true, true, true);

            await navigation.PushAsync(view, false);
        }

        #endregion

        #region COMMAND METHODS

        public override void BackMethod()
        {
            // The base pops the popup first; OnBack runs afterwards and only if it is set.
            base.BackMethod();

            OnBack?.Invoke();
        }

        protected async override void addSelectedComplete()
        {
            // DisplayAlert returns true for "Return to order", which runs the same back path as
            // the Back button; "Stay here" leaves the screen open.
            if (await DisplayAlert("Add Complete", "The selected categories have been added to your order.\r\n\r\nHow would you like to continue.", "Return to order", "Stay here"))
            { BackMethod(); }
        }

        #endregion
    }
}
