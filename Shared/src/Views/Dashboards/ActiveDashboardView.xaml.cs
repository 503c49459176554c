/*
 * Shows a dashboard page with no navigation bar, gives its view model the page navigation, button
 * grid and header callback, and passes carousel cell taps to the tapped cell model's command.
 */
using Shared.ViewCellModels.Dashboards;
using Shared.ViewModels.Dashboards;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Ordering.Headers.Architects;

namespace Shared.Views.Dashboards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActiveDashboardView : Controls.Pages.MOBIContentPage
    {
        public ActiveDashboardView(HeaderArchitect architect, OnHeaderSelectedHandler onHeaderSelected)
        {
            this.InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // This runs after InitializeComponent because that call creates gridButtons from the
            // XAML.
            this.BindingContext = new ActiveDashboardViewModel(this.Navigation, gridButtons, architect, onHeaderSelected);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The tapped cell's own model serves both as the command owner and as its parameter.
            var context = ((sender as ViewCells.Dashboards.DashboardCarouselViewCell).BindingContext as DashboardTypeViewCellModel);

            // Taps are ignored while the command reports it cannot run.
            if (context.itemTappedCommand.CanExecute(context))
            {
                context.itemTappedCommand.Execute(context);
            }
        }
    }
}
