/*
 * Shows an order's survey dashboard as a page without a navigation bar, handing the order,
 * navigation and button grid to its view model.
 */
using Xamarin.Forms;
using Shared.Ordering.Headers;
using BELLABEX.Custom.ViewModels;
using Xamarin.Forms.Xaml;

namespace BELLABEX.Custom.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomSurveyDashboardView : Shared.Controls.Pages.MOBIContentPage
    {
        public CustomSurveyDashboardView(Order order)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // This follows InitializeComponent, which creates the gridButtons control from XAML.
            var viewModel = new CustomSurveyDashboardViewModel(Navigation, order, gridButtons);
            BindingContext = viewModel;
        }
    }
}
