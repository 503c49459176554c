/*
 * Backs the offline setup page. Each appearance starts an asynchronous query for the date of the
 * server's offline data and refreshes the local date and the mode. The IsOffline setter refuses to
 * go offline without downloaded data, and the two commands hand their work to OfflineHelper and
 * then refresh the local date text. Settings come from the base view model and are wrapped once in
 * a SettingsReader.
 */
using System.Collections.Generic;
using System.Linq;
using Shared.Commands;
using Shared.Connectivity;
using Shared.Enums;
using Shared.Helpers.Offline;
using Shared.Setup;
using Shared.ViewModels.Base;
using Shared.WebApi;
using Xamarin.Forms;

namespace Shared.ViewModels.Offline
{
    /// <summary>
    /// Offline setup: shows the offline data on the device and on the server, requests a new
    /// package or downloads the current one, and switches offline mode where the mode allows it.
    /// </summary>
    public class OfflineViewModelV2 : BaseViewModel
    {
        private SettingsReader reader;

        public override string SecondaryHeaderDisplayString
        {
            get { return "OFFLINE SETUP"; }
        }

        /// <summary>
        /// Only the TOGGLE mode lets the user choose; the other modes fix the state.
        /// </summary>
        public bool IsToggleVisible
        {
            get { return reader.OfflineMode == OfflineMode.TOGGLE; }
        }

        public bool IsOffline
        {
            get { return settings.IsOffline; }
            set
            {
                // Setting the current value again does nothing and raises no notification.
                if (value == settings.IsOffline) return;

                // Offline mode needs data on the device to work from.
                if (value && !settings.Offline.PreviousDataDateTime.HasValue)
                {
                    DisplayAlert("No Offline Data", "Sorry, but you have to download offline data before going offline.", "Okay");
                }
                else
                {
                    settings.IsOffline = value;
                    settings.Save();
                    ConnectionV2.ReportModeChange();
                    NotifyHeaderChanges();
                }

                // Raised even when the change was refused, so a bound switch moves back to the
                // stored state.
                NotifyPropertyChanged("IsOffline");
            }
        }

        public string LocalDataText
        {
            get
            {
                if (!settings.Offline.PreviousDataDateTime.HasValue) return "No offline data on this device";
                // Two-digit month, day and year, with a 12-hour clock and an AM/PM marker.
                return settings.Offline.PreviousDataDateTime.Value.ToString("MM/dd/yy hh:mm tt");
            }
        }

        /// <summary>
        /// Shown until the server query started by ViewAppearing finishes.
        /// </summary>
        private string serverDataText = "checking...";
        public string ServerDataText
        {
            get { return serverDataText; }
            set { serverDataText = value; NotifyPropertyChanged("ServerDataText"); }
        }

        private bool isDownloadVisible;
        public bool IsDownloadVisible
        {
            get { return isDownloadVisible; }
            set { isDownloadVisible = value; NotifyPropertyChanged("IsDownloadVisible"); }
        }

        public TapCommand RequestCommand { get; set; }
        public TapCommand DownloadCommand { get; set; }

        public OfflineViewModelV2(INavigation navigation) : base(navigation)
        {
            reader = new SettingsReader(settings);

            RequestCommand = new TapCommand(requestMethod, 1000);
            DownloadCommand = new TapCommand(downloadMethod, 1000);
        }

        public override void ViewAppearing(bool firstApperance)
        {
            // Not awaited, so the page shows at once, and the server text and download button
            // update when the reply arrives.
            checkServer();
            NotifyPropertyChanged("LocalDataText");
            NotifyPropertyChanged("IsOffline");

            base.ViewAppearing(firstApperance);
        }

        private async void checkServer()
        {
            WebApiOfflineV2 api = new WebApiOfflineV2();
            var serverDateTime = await api.GetOfflineDataDateTime(settings.User, reader.OfflineURL);

            ServerDataText = serverDateTime.HasValue ? serverDateTime.Value.ToString("MM/dd/yy hh:mm tt") : "No offline data available";
            // The download button appears only when the server reports data to fetch.
            IsDownloadVisible = serverDateTime.HasValue;
        }

        /// <summary>
        /// Asks the server to build a new package for this user and downloads it once built.
        /// </summary>
        private async void requestMethod()
        {
            // If the user has no "UserId" property, the request list holds a single null.
            string userId = settings.User.Properties.FirstOrDefault(x => x.Key == "UserId")?.Value;

            OfflineHelper helper = new OfflineHelper(navigation, settings);
            await helper.Request(new List<string>() { userId });
            // The local date is re-read after the helper finishes, since LocalDataText reads
            // settings.Offline on each get.
            NotifyPropertyChanged("LocalDataText");
        }

        private async void downloadMethod()
        {
            OfflineHelper helper = new OfflineHelper(navigation, settings);
            await helper.Refresh();
            NotifyPropertyChanged("LocalDataText");
        }
    }
}
