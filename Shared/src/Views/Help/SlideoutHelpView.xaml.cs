using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.ViewModels.Help;

namespace Shared.Views.Help
{
    /// <summary>
    /// Lists the help links of the configuration; a tapped link opens in the browser.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlideoutHelpView : MOBIContentPage
    {
        public SlideoutHelpView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = new SlideoutHelpViewModel(Navigation);
        }
    }
}
