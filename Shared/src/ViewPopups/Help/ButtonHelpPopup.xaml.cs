using Rg.Plugins.Popup.Pages;
using Shared.ViewModels.Base;

namespace Shared.ViewPopups.Help
{
    /// <summary>
    /// Shows the web page of a dashboard "html" tile over the dashboard.
    /// </summary>
    public partial class ButtonHelpPopup : PopupPage
    {
        public ButtonHelpPopup(string url)
        {
            InitializeComponent();

            webView.Source = url;

            BindingContext = new BasePopupViewModel();
        }
    }
}
