/*
 * Code-behind for a page without a navigation bar that sets its list's item template and binds to
 * a view model built from the page's navigation and the given order.
 */
using BELLABEX.Custom.ViewModels;
using Shared;
using Shared.Controls.Pages;
using Shared.Ordering.Headers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BELLABEX.Custom.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomMileageReportView : MOBIContentPage
    {
        public CustomMileageReportView(Order order)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // lstEntries only exists once InitializeComponent has run, so this must follow it.
            lstEntries.ItemTemplate = CreateMileageTemplate();
            var vm = new CustomMileageReportViewModel(Navigation, order);
            BindingContext = vm;
        }
    }
}
