/*
 * Hides the navigation bar, hands the page's navigation, button grid, header architect and
 * customers to a view model, and forwards carousel cell taps to the tapped cell's command.
 */
using System;
using Shared.Controls.Pages;
using Shared.Ordering.Headers.Architects;
using System.Collections.Generic;
using Shared.ViewModels.Dashboards;
using Shared.Ordering.Auxiliary;
using static Shared.Delegates.Delegates;
using Shared.ViewCells.Dashboards;
using Shared.ViewCellModels.Dashboards;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.Views.Dashboards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerDashboardView : MOBIContentPage
	{
		public CustomerDashboardView(HeaderArchitect architect, List<Customer> customers, OnHeaderCreatedDelegate onHeaderCreated)
		{
			InitializeComponent ();
            NavigationPage.SetHasNavigationBar(this, false);
            // gridButtons is set by InitializeComponent, so the view model must be built after it.
            BindingContext = new CustomerDashboardViewModel(Navigation, gridButtons, architect, customers, onHeaderCreated);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var itemViewCell = sender as DashboardCarouselViewCell;
            var vm = itemViewCell.BindingContext as DashboardTypeViewCellModel;
            // The cell's view model is both the command's owner and its parameter.
            if (vm.itemTappedCommand.CanExecute(vm))
            {
                vm.itemTappedCommand.Execute(vm);
            }
        }
    }
}
