using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.ViewModels.Help;

namespace Shared.Views.Help
{
    /// <summary>
    /// Safe mode after a start-up failure, and "report a problem" from the menu: uploads the
    /// database, settings and last error as a report.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageSafeView : MOBIContentPage
    {
        /// <param name="startupFailure">true when the start-up failed; Back is then not offered</param>
        /// <param name="failureMessage">the start-up trace and error, saved into the report</param>
        /// <param name="lastMessage">the start-up step that failed</param>
        public PageSafeView(bool startupFailure, string failureMessage, string lastMessage)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = new PageSafeViewModel(Navigation, startupFailure, failureMessage, lastMessage);
        }
    }
}
