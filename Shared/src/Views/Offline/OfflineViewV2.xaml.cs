using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.ViewModels.Offline;

namespace Shared.Views.Offline
{
    /// <summary>
    /// Offline setup: the offline data on the device and the server, and offline mode.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfflineViewV2 : MOBIContentPage
    {
        public OfflineViewV2()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = new OfflineViewModelV2(Navigation);
        }
    }
}
