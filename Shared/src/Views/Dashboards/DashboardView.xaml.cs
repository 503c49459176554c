using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.ViewModels.Dashboards;

namespace Shared.Views.Dashboards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardView : MOBIContentPage
    {
        public DashboardView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // Dashboard home: the view model starts the header creator once this page is on the
            // navigation stack.
            BindingContext = new DashboardViewModel(Navigation);
        }
    }
}
