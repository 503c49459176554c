using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.Legacy.Objects;
using Shared.Setup;
using Shared.Setup.Config;
using Shared.ViewModels.Activation;

namespace Shared.Views.Activation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivateUserView : MOBIContentPage
    {
        public ActivateUserView(Settings settings, ActivatePrompt prompt)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // The answer is written into the new settings and submitted by the view model.
            BindingContext = new ActivationUserViewModel(settings, prompt, Navigation);
        }
    }
}
