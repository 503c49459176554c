using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Shared.Commands;
using Shared.ServiceInterfaces;
using Shared.Setup;
using Shared.Setup.Config;
using Shared.WebApi;
using Xamarin.Forms;

namespace Shared.ViewPopups.Offline
{
    /// <summary>
    /// Downloads the user's offline data package, unpacks it into the Offline folder and reports
    /// the download to the server. When asked to, it first waits for the server to finish building
    /// a newer package.
    /// </summary>
    public partial class OfflineDownloadPopup : PopupPage
    {
        public class OfflineDownloadParameters
        {
            public User User { get; private set; }
            public int CustomerCount { get; private set; }
            /// <summary>Wait until the server's package is newer than PreviousDataDateTime before downloading.</summary>
            public bool WaitForNewData { get; private set; }
            public DateTime? PreviousDataDateTime { get; private set; }
            /// <summary>Tell the user when the download has finished.</summary>
            public bool ShowCompletion { get; private set; }

            public OfflineDownloadParameters(User user, int customerCount, bool waitForNewData, DateTime? previousDataDateTime, bool showCompletion)
            {
                User = user;
                CustomerCount = customerCount;
                WaitForNewData = waitForNewData;
                PreviousDataDateTime = previousDataDateTime;
                ShowCompletion = showCompletion;
            }
        }

        /// <summary>
        /// Opens the popup and completes with true once the data is downloaded and unpacked, or
        /// false when it failed or was cancelled.
        /// </summary>
        public static async Task<bool> Show(OfflineDownloadParameters parameters)
        {
            OfflineDownloadPopup popup = new OfflineDownloadPopup(parameters);
            await PopupNavigation.Instance.PushAsync(popup, false);
            return await popup.completion.Task;
        }

        const int pollMillis = 5000;

        OfflineDownloadParameters parameters;
        TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>();
        bool started;
        bool cancelled;

        Settings settings { get { return Settings.Instance; } }
        IFileSystem fileSystem { get { return DependencyService.Get<IFileSystem>(); } }

        public OfflineDownloadPopup(OfflineDownloadParameters parameters)
        {
            InitializeComponent();

            this.parameters = parameters;
            btnCancel.Command = new TapCommand(() => { cancelled = true; }, 1000);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!started)
            {
                started = true;
                run();
            }
        }

        async void run()
        {
            bool result = false;
            try
            {
                result = await download();
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("Download Failed", "Sorry, but the offline data could not be downloaded.  Please try again later.", "Okay");
            }

            await PopupNavigation.Instance.PopAsync(false);
            completion.TrySetResult(result);
        }

        async Task<bool> download()
        {
            var preDownload = App.Customizer?.GetPreOfflineDownload();
            if (preDownload != null && !await preDownload.Perform())
            {
                return false;
            }

            SettingsReader reader = new SettingsReader(settings);
            WebApiOfflineV2 api = new WebApiOfflineV2();

            lblStatus.Text = "Checking for offline data...";
            DateTime? serverDateTime = await api.GetOfflineDataDateTime(parameters.User, reader.OfflineURL);

            if (parameters.WaitForNewData)
            {
                lblStatus.Text = "Your offline data for " + parameters.CustomerCount + (parameters.CustomerCount == 1 ? " customer" : " customers") +
                    " is being prepared.\r\n\r\nThis may take a few minutes.";
                btnCancel.IsVisible = true;

                // The package is ready once the server's copy is at least as new as the time given.
                while (serverDateTime == null || (parameters.PreviousDataDateTime != null && serverDateTime.Value.CompareTo(parameters.PreviousDataDateTime.Value) < 0))
                {
                    await Task.Delay(pollMillis);
                    if (cancelled)
                    {
                        return false;
                    }
                    serverDateTime = await api.GetOfflineDataDateTime(parameters.User, reader.OfflineURL);
                }

                btnCancel.IsVisible = false;
            }
            else if (serverDateTime == null)
            {
                await Application.Current.MainPage.DisplayAlert("No Offline Data", "Sorry, but there is currently no offline data available for your user.", "Okay");
                return false;
            }

            lblStatus.Text = "Downloading offline data...";

            string userId = parameters.User.Properties.FirstOrDefault(x => x.Key == "UserId")?.Value;
            string url = reader.OfflineURL + "/" + userId + ".zip";
            string tempFolder = fileSystem.Path + "/temp";
            string zipFile = tempFolder + "/offline.zip";
            string offlineFolder = fileSystem.Path + "/Offline";

            fileSystem.CreateFolder(tempFolder);
            if (fileSystem.FileExists(zipFile))
            {
                fileSystem.Delete(zipFile);
            }

            IDownloader downloader = DependencyService.Get<IDownloader>();
            await Task.Run(() => downloader.Download(url, zipFile));

            if (!fileSystem.FileExists(zipFile))
            {
                await Application.Current.MainPage.DisplayAlert("Download Failed", "Sorry, but the offline data could not be downloaded.  Please try again later.", "Okay");
                return false;
            }

            lblStatus.Text = "Unpacking offline data...";

            // The old data is replaced as a whole, so no file of an earlier package is left over;
            // on the first download there is no folder to delete.
            try
            {
                fileSystem.DeleteFolder(offlineFolder);
            }
            catch
            {
            }
            fileSystem.CreateFolder(offlineFolder);
            await Task.Run(() => fileSystem.ExtractZipFile(zipFile, offlineFolder));
            fileSystem.Delete(zipFile);

            // The time of this download; the SQLite procedures reload when it is newer than their
            // last load.
            settings.Offline.PreviousDataDateTime = DateTime.Now;
            settings.Save();

            lblStatus.Text = "Completing...";
            await api.ReportOfflineDownloadComplete(parameters.User);

            var postDownload = App.Customizer?.GetPostOfflineDownload();
            if (postDownload != null)
            {
                await postDownload.Perform();
            }

            if (parameters.ShowCompletion)
            {
                await Application.Current.MainPage.DisplayAlert("Download Complete", "Your offline data has been downloaded.", "Okay");
            }

            return true;
        }
    }
}
