using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.Ordering.Headers.Base;
using Shared.ViewModels.Sending;

namespace Shared.Views.Sending
{
    /// <summary>
    /// Sends the chosen headers on its first appearance and shows each header's progress.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendMultipleView : MOBIContentPage
    {
        public SendMultipleView(List<Header> headers, Header callingHeader, Page callingView)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = new SendMultipleViewModel(Navigation, headers, callingHeader, callingView);
        }
    }
}
