using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.ViewModels.Startup;

namespace Shared.Views.Startup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartupSplashView : MOBIContentPage
    {
        public StartupSplashView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // The view model starts the start-up work as soon as it is created and replaces the
            // main page when done.
            BindingContext = new SplashViewModel(Navigation);
        }
    }
}
