/*
 * Category browsing tied to a Startup object instead of returning to order screens. The done
 * button is always shown, and its command calls OnDone with that startup. Every nested category
 * screen and item list gets localDoneMethod as its done handler. As a result, finishing at any
 * depth comes back here and reports the same startup through this view model's OnDone.
 */
using Shared.Commands;
using static Shared.Delegates.Delegates;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Headers;
using Shared.Views.Categories;
using Shared.Views.Items;
using Shared.WebApi.Objects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Shared.ViewModels.Categories
{
    public class StartupCategoryViewModel : CategoryViewModel
    {
        Shared.Ordering.Auxiliary.Startup startup;

        public OnDoneDelegate OnDone;

        public override bool ShowDoneButton { get { return true; } }
        /// <summary>
        /// Hides the base DoneCommand; the base constructor still creates its own, which is only
        /// reachable through a CategoryViewModel reference.
        /// </summary>
        public new TapCommand DoneCommand { get; set; }

        /// <summary>
        /// The argument is ignored. The optional parameter lets this method serve as both the
        /// command action and the OnDoneDelegate target.
        /// </summary>
        public void localDoneMethod(object obj = null)
        {
            OnDone?.Invoke(startup);
        }     

        public StartupCategoryViewModel(INavigation navigation, Shared.Ordering.Auxiliary.Startup startup, Order order, CategorySet categorySet, List<Category> categories, List<Category> previous = null) : base(navigation, order, categorySet, categories, previous)
        {
            this.startup = startup;

            DoneCommand = new TapCommand(localDoneMethod, 1000);
        }

        protected override async Task showNextCategoryScreen(CategorySet set, List<Category> categories, List<Category> newSequence)
        {
            StartupCategoryView view = new StartupCategoryView(startup, order, set, categories, newSequence);
            // Nested screens report back through this method rather than OnDone directly, so the
            // startup from this level is what gets passed on.
            view.OnDone = new OnDoneDelegate(localDoneMethod);

            await navigation.PushAsync(view, false);
        }

        protected override async Task showItemListScreen(Category category, Filter filter, ItemSetDisplay itemSetDisplay, List<ItemDetail> itemDetails)
        {
            await navigation.PushAsync(ItemListViewFactory.Startup(startup, category, filter, order, itemSetDisplay, itemDetails, new OnDoneDelegate(localDoneMethod), false, ""), false);
        }
    }
}
