/*
 * Shows the help page for one screen tag inside a grid supplied by the view. On the first
 * appearance, load asks the help web API for a URL, builds a web view for it and adds that view to
 * the grid. It then clears IsLoading so the view can hide its busy state. The SUPPLIER tag is
 * queried without a user and prefers the brand's default help URL when one is set.
 */
using AirServices.DTO.Responses;
using Shared.Commands;
using Shared.Controls.Views;
using Shared.Data.Repositories;
using Shared.WebApi;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Shared.ViewModels.Help
{
    public class PageHelpViewModel : Shared.ViewModels.Base.BaseViewModel
    {
        private Grid gridView;
        private string tag;

        /// <summary>
        /// Starts true so the busy state shows until load finishes. The setter raises
        /// PropertyChanged only when the value actually changes.
        /// </summary>
        private bool isLoading = true;
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                if (isLoading != value)
                {
                    isLoading = value;
                    NotifyPropertyChanged(nameof(IsLoading));
                }
            }
        }

        public TapCommand BackCommand { get; set; }

        public PageHelpViewModel(INavigation navigation, string screenTag, Grid grid) : base(navigation)
        {
            tag = screenTag;
            gridView = grid;

            BackCommand = new TapCommand(backMethod);
        }

        public override void ViewAppearing(bool firstApperance)
        {
            // Loading only on the first appearance stops a second web view from being added to the
            // grid when the page reappears.
            if (firstApperance)
            {
                load();
            }
            base.ViewAppearing(firstApperance);
        }

        private async void load() {
            string defaultUrl = App.Brand.DefaultHelpURL;

            WebApiHelp webApiHelp = new WebApiHelp();
            HelpResponse response = null;
            // SUPPLIER is requested with a null user; every other tag sends the signed-in user
            // from settings.
            if (tag == "SUPPLIER")
            {
                response = await webApiHelp.Get(null, tag);
            }
            else
            {
                response = await webApiHelp.Get(settings.User, tag);
            }

            var url = response.HelpUrl;
            // For SUPPLIER, a non-empty brand default replaces whatever the API returned. For
            // other tags the API URL is used as is.
            if (tag == "SUPPLIER" && !string.IsNullOrEmpty(defaultUrl))
            {
                url = defaultUrl;
            }

            if (!string.IsNullOrEmpty(url))
            {
                await Task.Delay(100);

                WebView webView;
                // iOS gets the stock WebView; other platforms get the HybridWebView subclass.
                if (Device.RuntimePlatform == "iOS")
                {
                    webView = new WebView();
                }
                else
                {
                    webView = new HybridWebView();
                }
                await Task.Delay(100);

                webView.Source = url;
                await Task.Delay(100);

                gridView.Children.Add(webView);
                // The web view is placed in row 2 of the view's grid and spans two columns.
                Grid.SetRow(webView, 2);
                Grid.SetColumnSpan(webView, 2);
            }

            // IsLoading is also cleared when no URL was found, so an empty result still ends the
            // busy state.
            await Task.Delay(100);
            IsLoading = false;
        }

        private void backMethod()
        {
            this.navigation.PopAsync(false);
        }
    }
}
