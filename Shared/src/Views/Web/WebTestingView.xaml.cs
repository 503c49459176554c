using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Syncfusion.SfPdfViewer.XForms;

using Shared.Controls.Pages;


namespace Shared.Views.Web
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebTestingView : MOBIContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WebTestingView"/> class.
        /// </summary>
        /// <param name="url">Url.</param>
        /// <param name="typeOfAction">Type of action.</param>
        public WebTestingView(string url, WebActionType typeOfAction)
        {

            InitializeComponent();

            // Hide the navbar, since we're using our own custom one whch extends to the top
            NavigationPage.SetHasNavigationBar(this, false);

            switch (typeOfAction)
            {
                case WebActionType.PDF:

                    // Only one viewer is created per page, chosen by typeOfAction; any other
                    // WebActionType value leaves row 1 empty.
                    SfPdfViewer pdfViewer = new SfPdfViewer()
                    {
                        
                    };

                    // Row 1 is the "*" row between the 50-high header and the 60-high DONE bar, so
                    // the viewer fills the remaining height.
                    Grid.SetRow(pdfViewer, 1);
                    pdfViewer.HyperlinkClicked += Viewer_HyperlinkClicked;
                    // Binds by name to the view model's DocumentStream, which resolves once
                    // BindingContext is set at the end of the constructor.
                    pdfViewer.SetBinding(SfPdfViewer.InputFileStreamProperty, "DocumentStream");

                    grid.Children.Add(pdfViewer);

                    break;
                case WebActionType.Html:

                    WebView webView = new WebView()
                    {

                    };

                    webView.Navigating += View_Navigating;
                    Grid.SetRow(webView, 1);
                    webView.SetBinding(WebView.SourceProperty, "Url");

                    grid.Children.Add(webView);

                    break;
            }


            // Attach the model to the view for binding
            BindingContext = new WebTestingViewModel(Navigation, url, typeOfAction);
        }
        #region Commands

        private Command<WebNavigatingEventArgs> navigatingCommand;

        // Opens the link outside the app and cancels the in-app navigation.
        public Command<WebNavigatingEventArgs> NavigatingCommand
        {
            get
            {
                return navigatingCommand ?? (navigatingCommand = new Command<WebNavigatingEventArgs>(param =>
                {
                    // Throws if the URL is not absolute, before the in-app navigation is
                    // cancelled.
                    Device.OpenUri(new Uri(param.Url));
                    param.Cancel = true;
                }, param => true));
            }
        }

        /// <summary>
        /// This event handler cancels navigation to links that point at an item ("item=" in the url).
        /// All other links are allowed.
        /// </summary>
        private void View_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // The match ignores case, so "ITEM=" is blocked too, and it looks anywhere in the URL,
            // including the host and path.
            if (e.Url.ToLower().Contains("item="))
            {
                e.Cancel = true;
            }
            else
            {
                // Set explicitly so that every URL without "item=" loads inside the WebView.
                e.Cancel = false;
            }
        }

        /// <summary>
        /// Handles if a document (PDF) has a hyperlink in it.
        /// Otherwise, you can browse to it, but you can't get back to the app.
        /// </summary>
        private void Viewer_HyperlinkClicked(object sender, HyperlinkClickedEventArgs args)
        {
            // Marking the click handled keeps the viewer from following the link, so every PDF
            // hyperlink is ignored.
            args.Handled = true;
        }

        #endregion
    }
}
