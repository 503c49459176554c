using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.ViewModels.Activation;

namespace Shared.Views.Activation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivateSupplierView : MOBIContentPage
    {
        public ActivateSupplierView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // A branded supplier code hides the entry and is submitted on the first appearance.
            BindingContext = new ActivationSupplierViewModel(Navigation);
        }
    }
}
