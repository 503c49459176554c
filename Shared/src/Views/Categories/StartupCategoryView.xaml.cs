/*
 * Category page used by a startup. It hides the navigation bar and binds a
 * StartupCategoryViewModel built from the startup, the order, the category set, this level's
 * categories and an optional previous level. Only done is relayed, to OnDone; the page exposes no
 * back handler.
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
    public partial class StartupCategoryView : MOBIContentPage
    {
        public OnDoneDelegate OnDone { get; set; }

        public StartupCategoryView(Shared.Ordering.Auxiliary.Startup startup, Order order, CategorySet categorySet, List<Category> categories, List<Category> previous = null)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            StartupCategoryViewModel vm = new StartupCategoryViewModel(Navigation, startup, order, categorySet, categories, previous);
            // Done passes the startup on to whatever handler the opener sets after construction.
            vm.OnDone = (object obj) => OnDone?.Invoke(obj);
            BindingContext = vm;
        }
    }
}
