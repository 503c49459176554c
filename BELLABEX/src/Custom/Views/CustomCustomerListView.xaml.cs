/*
 * Shows a list of customers on a page with its navigation bar hidden, and binds the page to a
 * CustomCustomerListViewModel built from this page's Navigation and the constructor's arguments.
 * When the settings report a "dashboard" home screen, the list is first switched to two columns
 * and grouped by each customer's active-order text.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Shared.ViewModels.Creation;
using Shared.Setup;
using Shared.Delegates;
using Shared.Ordering.Headers.Architects;
using Shared.Ordering.Auxiliary;
using Customer = Shared.Ordering.Auxiliary.Customer;
using Shared.Legacy.Objects;
using BELLABEX.Custom.ViewModels;
using Syncfusion.ListView.XForms;

namespace BELLABEX.Custom.Views
{
    public partial class CustomCustomerListView : Shared.Controls.Pages.MOBIContentPage
    {
        public CustomCustomerListView(HeaderArchitect architect, CustomerSet customerSet, List<Customer> customers, Delegates.OnHeaderCreatedDelegate onHeaderCreated)
        {
            // Runs first because lstCustomers is created here and is used by the layout and
            // grouping steps below.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            //if we've got the “Dashboard” homescreen type
            SettingsReader reader = new SettingsReader(Settings.Instance);
            if (reader.HomeScreen == "dashboard")
            {
                //sets the grid layout to 2 column 
                var gridLayout = (GridLayout)(lstCustomers.LayoutManager);
                gridLayout.SpanCount = 2;

                //groups the customers
                lstCustomers.DataSource.GroupDescriptors.Add(new Syncfusion.DataSource.GroupDescriptor()
                {
                    PropertyName = "ActiveOrderText",
                    KeySelector = (object obj1) =>
                    {
                        // Customers whose ActiveOrderText is equal share one group.
                        var data = (obj1 as CustomerViewCellModel);
                        return data.ActiveOrderText;

                    }
                });
            }

            // The view model is assigned after the layout and grouping are configured.
            BindingContext = new CustomCustomerListViewModel(Navigation, architect, customerSet, customers, onHeaderCreated);
        }
    }
}
