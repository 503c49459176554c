/*
 * Category page for an order. It hides the navigation bar and binds an OrderCategoryViewModel
 * built from the order, the category set, the categories at this level and, optionally, the
 * previous level. The view model's back and done events are relayed to OnBack and OnDone. These do
 * nothing while the opener has not set them.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Headers;
using Shared.ViewModels.Categories;
using Shared.WebApi.Objects;
using static Shared.Delegates.Delegates;

namespace Shared.Views.Categories
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderCategoryView : MOBIContentPage
    {
        public OnDoneDelegate OnDone { get; set; }
        public OnBackDelegate OnBack { get; set; }

        /// <summary>
        /// previous defaults to null and is passed to the view model as given.
        /// </summary>
        public OrderCategoryView(Order order, CategorySet categorySet, List<Category> categories, List<Category> previous = null)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            OrderCategoryViewModel vm = new OrderCategoryViewModel(Navigation, order, categorySet, categories, previous);
            // Forwarded through lambdas, so handlers set by the opener after construction are
            // still reached; nested screens are handed the same forwarding OnDone.
            vm.OnBack = () => OnBack?.Invoke();
            vm.OnDone = (object obj) => OnDone?.Invoke(obj);
            BindingContext = vm;
        }
    }
}
