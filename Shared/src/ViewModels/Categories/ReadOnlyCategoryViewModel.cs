/*
 * Read-only variant of category browsing. Subcategory levels push ReadOnlyCategoryView and leaf
 * categories push ReadOnlyCategoryItemListView, and each screen receives this view model's OnDone.
 * Back closes the popup and then calls OnBack. addSelectedComplete is not overridden, so nothing
 * follows a bulk add here.
 */
using Shared.Commands;
using static Shared.Delegates.Delegates;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Headers;
using Shared.Views.Categories;
using Shared.Views.Items;
using Shared.WebApi.Objects;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Shared.ViewModels.Categories
{
    public class ReadOnlyCategoryViewModel : CategoryViewModel
    {
        public OnBackDelegate OnBack;
        public OnDoneDelegate OnDone;

        /// <summary>
        /// Shows the first customer's display name when the order has any customers, otherwise the
        /// base header.
        /// </summary>
        public override string PrimaryHeaderDisplayString { get { if (order.Customers.Count > 0) { return order.Customers[0].DisplayName; } else { return base.PrimaryHeaderDisplayString; } } }
        public override string SecondaryHeaderDisplayString { get { return settingsReader.LabelLists; } }

        public ReadOnlyCategoryViewModel(INavigation navigation, Order order, CategorySet categorySet, List<Category> categories, List<Category> previous = null) : base(navigation, order, categorySet, categories, previous)
        { }

        protected override async Task showNextCategoryScreen(CategorySet set, List<Category> categories, List<Category> newSequence)
        {
            ReadOnlyCategoryView view = new ReadOnlyCategoryView(order, set, categories, newSequence);
            // Each nested level gets the same OnDone, so a done from any depth reaches one
            // handler.
            view.OnDone = OnDone;

            await navigation.PushAsync(view, false);
        }

        protected override async Task showItemListScreen(Category category, Filter filter, ItemSetDisplay itemSetDisplay, List<ItemDetail> itemDetails)
        {
            ReadOnlyCategoryItemListView view = new ReadOnlyCategoryItemListView(order, category, filter, itemSetDisplay, itemDetails);
            // The item list reports done through the same OnDone as the category screens.
            view.OnDone = OnDone;

            await navigation.PushAsync(view, false);
        }

        public override void BackMethod()
        {
            // The base pops the popup first; OnBack runs afterwards and only if it is set.
            base.BackMethod();

            OnBack?.Invoke();
        }
    }
}
