using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.Ordering.Headers;
using Shared.ViewModels.AccountsReceivable;

namespace Shared.Views.AccountsReceivable
{
    /// <summary>
    /// Menu of one AR set: the payment taken, the invoices paid, and the way to send them.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ARMenuView : MOBIContentPage
    {
        public ARMenuView(AR ar)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = new ARMenuViewModel(Navigation, ar);
        }
    }
}
