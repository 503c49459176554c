using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.Ordering.Headers;
using Shared.ViewModels.AccountsReceivable;
using static Shared.Delegates.Delegates;

namespace Shared.Views.AccountsReceivable
{
    /// <summary>
    /// The invoices of an AR set with the amounts applied to them against the payment taken.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ARInvoiceListView : MOBIContentPage
    {
        /// <summary>
        /// Called when the user leaves the list.
        /// </summary>
        public OnDoneDelegate OnDone;

        public ARInvoiceListView(AR ar)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            var vm = new ARInvoiceListViewModel(Navigation, ar);
            vm.OnDone = (object obj) =>
            {
                OnDone?.Invoke(obj);
            };

            BindingContext = vm;
        }
    }
}
