using Shared.ViewModels.Web;
using Xamarin.Forms;

namespace Shared.Views.Web
{
    /// <summary>
    /// View model of the web test page: shows the URL as a web page, or for a PDF action
    /// downloads it and exposes it as a stream for the PDF viewer.
    /// </summary>
    public class WebTestingViewModel : WebActionViewModel
    {
        public WebTestingViewModel(INavigation navigation, string url, WebActionType typeOfAction)
            : base(navigation, url, typeOfAction == WebActionType.PDF)
        {
        }
    }
}
