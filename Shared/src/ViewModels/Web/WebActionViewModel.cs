/*
 * Holds a URL for a web page view. When built with downloadPdf, it fetches the file at that URL
 * into a temp folder on first appearance and exposes it as DocumentStream. load deletes any older
 * local copy, downloads under wait screens, and shows an alert when no file appears. IsLoading and
 * DocumentStream raise change notifications for binding.
 */
using Shared.ServiceInterfaces;
using Shared.Setup.Config;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Shared.ViewModels.Web
{
    public class WebActionViewModel : Base.BaseViewModel
    {
        //Standard
        private string url;
        public string Url => url;
        private bool isPDF;
        private System.IO.Stream documentStream;
        private bool isLoading;

        public WebActionViewModel(INavigation navigation, string url, bool downloadPdf = false) : base(navigation)
        {
            this.url = url;
            this.isPDF = downloadPdf;
        }

        public override void ViewAppearing(bool firstApperance)
        {
            // Runs only on the first appearance and only in PDF mode, so returning to the page
            // does not download again.
            if (firstApperance && this.isPDF)
            {
                this.load();
            }

            base.ViewAppearing(firstApperance);
        }

        /// <summary>
        ///     Document Stream
        /// </summary>
        public Stream DocumentStream
        {
            get { return this.documentStream; }
            set
            {
                this.documentStream = value;
                this.NotifyPropertyChanged("DocumentStream");
            }
        }

        private IFileSystem FileSystem
        {
            get
            {
                return DependencyService.Get<IFileSystem>();
            }
        }

        private IDownloader Downloader
        {
            get
            {
                return DependencyService.Get<IDownloader>();
            }
        }

        public bool IsLoading
        {
            get { return this.isLoading; }
            set
            {
                this.isLoading = value;
                this.NotifyPropertyChanged("IsLoading");
            }
        }

        private async void load()
        {
            // With an SDK value under 21, load returns before anything else, leaving IsLoading
            // false and DocumentStream null.
            if (DependencyService.Get<IDevice>().SDK < 21)
            {
                return;
            }

            this.IsLoading = true;
            string pdfUrl = this.url;
            string localFile = "";

            await Task.Delay(100);
            // The local name is the URL's last path segment, so a URL path ending in
            // /docs/report.pdf is saved as temp/report.pdf.
            string fileName = Path.GetFileName(pdfUrl);
            var sharedFolder = this.FileSystem.Path + "/temp";
            this.FileSystem.CreateFolder(sharedFolder);
            localFile = sharedFolder + "/" + fileName;

            // Deleting the earlier copy first means the existence check after the download only
            // finds a file written by this download.
            if (this.FileSystem.FileExists(localFile))
            {
                this.FileSystem.Delete(localFile);
            }

            try
            {
                await this.ShowWaitScreen("Retrieving PDF, please wait...");
                await Task.Delay(100);
                // Download exceptions are swallowed here; failure is detected afterwards by
                // checking whether the file exists.
                Downloader.Download(pdfUrl, localFile);
            }
            catch (Exception)
            {

            }

            await Task.Delay(100);

            // On failure the wait screen is hidden and IsLoading reset before the alert, so the
            // page does not stay in a loading state.
            if (this.FileSystem.FileExists(localFile) == false)
            {
                await this.HideWaitScreen();
                this.IsLoading = false;
                await this.DisplayAlert("Failed to Load", "Sorry, but we were unable to retrieve the PDF file.  Please try again later.", "Okay");
                return;
            }

            await this.ShowWaitScreen("Preparing to display PDF...");
            await Task.Delay(500);

            // The stream is assigned while the second wait screen is still showing, and that
            // screen is hidden only afterwards.
            this.DocumentStream = this.fileSystem.GetStream(localFile);
            this.IsLoading = false;
            await this.HideWaitScreen();
        }
    }
}
