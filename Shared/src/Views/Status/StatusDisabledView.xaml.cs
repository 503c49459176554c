using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.ViewModels.Status;

namespace Shared.Views.Status
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatusDisabledView : MOBIContentPage
    {
        public StatusDisabledView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // The view model polls the device status and restarts the app once it is enabled.
            BindingContext = new StatusDisabledViewModel(Navigation);
        }
    }
}
