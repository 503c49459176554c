using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers;
using Shared.ViewModels.AccountsReceivable;
using static Shared.Delegates.Delegates;

namespace Shared.Views.AccountsReceivable
{
    /// <summary>
    /// Applies part of the collected payment to one invoice.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ARPayInvoiceView : MOBIContentPage
    {
        /// <summary>
        /// Called after APPLY has saved the amount on the invoice.
        /// </summary>
        public OnDoneDelegate OnDone;

        public ARPayInvoiceView(AR ar, Payment payment)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            var vm = new ARPayInvoiceViewModel(Navigation, ar, payment);
            vm.OnDone = (object obj) =>
            {
                OnDone?.Invoke(obj);
            };

            BindingContext = vm;
        }
    }
}
