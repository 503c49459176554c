using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.Ordering.Headers.Base;
using Shared.ViewModels.Sending;

namespace Shared.Views.Sending
{
    /// <summary>
    /// Submits one order: prepare, then finish, with the status shown on the page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendSingleView : MOBIContentPage
    {
        /// <param name="onExit">called when the user leaves the page without the order being sent</param>
        /// <param name="sendImmediately">starts the submit on appearing instead of waiting for SUBMIT</param>
        public SendSingleView(Header header, Delegates.Delegates.OnBackDelegate onExit, bool sendImmediately = false)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = new SendSingleViewModel(Navigation, header, onExit, sendImmediately);
        }
    }
}
