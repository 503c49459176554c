using Shared.Controls.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.ViewModels.Web;

namespace Shared.Views.Web
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebActionView : MOBIContentPage
    {
        /// <summary>
        /// Shows the web page at the address given; DONE and back leave it.
        /// </summary>
        public WebActionView(string url)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = new WebActionViewModel(Navigation, url);
        }
    }
}
