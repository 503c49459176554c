/*
 * Customer step of header creation. It hides the navigation bar and binds a CustomerViewModel
 * built from the header architect, the customer set, the customer list and the callback that
 * reports the created header. The page keeps no state of its own.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.Legacy.Objects;
using Shared.Ordering.Headers.Architects;
using Shared.ViewModels.Creation;

namespace Shared.Views.Creation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerSelectView : MOBIContentPage
    {
        public CustomerSelectView(HeaderArchitect architect, CustomerSet customerSet, List<Shared.Ordering.Auxiliary.Customer> customers, Delegates.Delegates.OnHeaderCreatedDelegate onHeaderCreated)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // A tapped customer is added to the architect and the header creator continues.
            BindingContext = new CustomerViewModel(Navigation, architect, customerSet, customers, onHeaderCreated);
        }
    }
}
