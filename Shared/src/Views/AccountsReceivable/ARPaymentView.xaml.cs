using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.Ordering.Headers;
using Shared.ViewModels.AccountsReceivable;
using static Shared.Delegates.Delegates;

namespace Shared.Views.AccountsReceivable
{
    /// <summary>
    /// Entry of the cash, check and check number collected for an AR set.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ARPaymentView : MOBIContentPage
    {
        /// <summary>
        /// Called after DONE has saved the payment.
        /// </summary>
        public OnDoneDelegate OnDone;

        public ARPaymentView(AR ar)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            var vm = new ARPaymentViewModel(Navigation, ar);
            // Read when the event fires, so callers may set OnDone after construction.
            vm.OnDone = (object obj) =>
            {
                OnDone?.Invoke(obj);
            };

            BindingContext = vm;
        }
    }
}
