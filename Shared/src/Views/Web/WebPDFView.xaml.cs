/*
 * Shows a page without a navigation bar, bound to a WebActionViewModel built for the given URL.
 */
using Shared.Controls.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.ViewModels.Web;

namespace Shared.Views.Web
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPDFView : MOBIContentPage
    {
        public WebPDFView(string url)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Assigned after InitializeComponent, so the elements built from XAML already exist
            // and inherit this context.
            BindingContext = new WebActionViewModel(Navigation, url, true);
        }
    }
}
