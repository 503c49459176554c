using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.Ordering.Headers.Base;
using Shared.ViewModels.Sending;

namespace Shared.Views.Sending
{
    /// <summary>
    /// Lists the headers that can be sent; the chosen ones go on to SendMultipleView.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectView : MOBIContentPage
    {
        /// <param name="defaultHeader">the header to preselect, or null to preselect every complete one</param>
        /// <param name="callingView">the page that Back returns to once the send is done, if its header stays unsent</param>
        public SelectView(List<Header> headers, Header defaultHeader, Page callingView = null)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = new SelectViewModel(Navigation, headers, defaultHeader, callingView);
        }
    }
}
