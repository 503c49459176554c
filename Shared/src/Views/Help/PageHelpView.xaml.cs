using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.ViewModels.Help;

namespace Shared.Views.Help
{
    /// <summary>
    /// Shows the help page that the server names for one screen.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageHelpView : MOBIContentPage
    {
        /// <param name="screenTag">the screen whose help is shown, e.g. "DASHBOARD"</param>
        public PageHelpView(string screenTag)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = new PageHelpViewModel(Navigation, screenTag, gridMain);
        }
    }
}
