/*
 * Activation settings page: hides the navigation bar and binds a new ActivationSettingsViewModel,
 * which is given this page's Navigation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.ViewModels.Activation;

namespace Shared.Views.Activation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivateSettingsView : MOBIContentPage
    {
        public ActivateSettingsView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = new ActivationSettingsViewModel(Navigation);
        }
    }
}
