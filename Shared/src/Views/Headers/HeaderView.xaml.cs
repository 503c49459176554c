using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.ViewModels.Headers;

namespace Shared.Views.Headers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderView : MOBIContentPage
    {
        public HeaderView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // The view model rebuilds the header list on every appearance.
            BindingContext = new HeaderViewModel(Navigation);
        }
    }
}
