using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.Ordering.Headers.Base;
using Shared.ViewModels.Instructions;

namespace Shared.Views.Instructions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SurveyView : MOBIContentPage
    {
        public SurveyView(Header header)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // A survey has no back: Done returns to the root page and Send offers unsent headers.
            BindingContext = new SurveyViewModel(Navigation, header);
        }
    }
}
