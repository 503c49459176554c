using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Shared.ViewPopups.Offline;
using Shared.WebApi;
using Xamarin.Forms;
using Shared.General;
using Shared.Setup;


namespace Shared.Helpers.Offline
{
    public class OfflineHelper
    {
        Settings settings;
        SettingsReader settingsReader;
        private INavigation navigation;

        public OfflineHelper(INavigation navigation, Settings settings)
        {
            this.navigation = navigation;
            this.settings = settings;
            settingsReader = new SettingsReader(settings);
        }

        /// <summary>
        /// Asks the server to build offline data for these customers, then waits in the download
        /// popup. Ends at the root page when the download succeeds.
        /// </summary>
        public async Task<bool> Request(List<string> customers)
        {
            await LoadingPage.Show("requesting offline data creation");
            WebApiOfflineV2 api = new WebApiOfflineV2();

            // Read before the request so the popup can tell the previous build from the new one.
            DateTime? previousOfflineDateTime = await api.GetOfflineDataDateTime(settings.User, settingsReader.OfflineURL);

            await api.RequestOfflineData(settings.User, customers);
            await LoadingPage.Hide();

            if(previousOfflineDateTime != null) {
                // Moved one second forward so the popup is given a time strictly after the
                // previous build.
                previousOfflineDateTime = ((DateTime)previousOfflineDateTime).AddSeconds(1);
            }
           
            // The customer count and previous build time are passed on to the popup.
            bool ret = await OfflineDownloadPopup.Show(new OfflineDownloadPopup.OfflineDownloadParameters(settings.User, customers.Count, true, previousOfflineDateTime, true));

            if (ret == true) {
                // Required if user save order while waiting for download
                await navigation.PopToRootAsync(false);
                return true;
            }

            return ret;
        }

        /*
         * Check if current offline data is older than new on server
        */
        public async Task<bool> IsDataNew()
        {
            WebApiOfflineV2 api = new WebApiOfflineV2();

            // Time current offline data is created on server
            var serverOfflineDateTime = await api.GetOfflineDataDateTime(settings.User, settingsReader.OfflineURL);

            // Time mobile device retrieved the offline data
            var previousOfflineDownloadDateTime = settings.Offline.PreviousDataDateTime;

            // No build on the server means nothing to download, whatever the local state is.
            if(serverOfflineDateTime == null) {
                return false;
            }

            if(previousOfflineDownloadDateTime == null && serverOfflineDateTime != null) {
                return true; // should always be the case if there is data available
            }

            // if there is newer data, make sure it is at least the configured number of minutes newer
            if(((DateTime)serverOfflineDateTime).CompareTo((DateTime)previousOfflineDownloadDateTime) > 0) {
                // Example with a 30-minute threshold and local data from 10:00: a build at 10:45
                // is 45 minutes newer and counts as new, while one at 10:20 does not.
                int offlineOldAgeMintues = settingsReader.OfflineOldAgeMintues;

                if(((DateTime)serverOfflineDateTime).Subtract((DateTime)previousOfflineDownloadDateTime).TotalMinutes >= offlineOldAgeMintues) {
                    return true;
                }
            }

            return false;
        }

        public async Task<bool> IsDataAvailable()
        {
            WebApiOfflineV2 api = new WebApiOfflineV2();
            DateTime? serverOfflineDateTime = await api.GetOfflineDataDateTime(settings.User, settingsReader.OfflineURL);

            if(serverOfflineDateTime == null) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the download popup without requesting a new build. It passes a count of 1 and no
        /// previous build time.
        /// </summary>
        public async Task<bool> Refresh()
        {
            bool ret = await OfflineDownloadPopup.Show(new OfflineDownloadPopup.OfflineDownloadParameters(settings.User, 1, false, null, false));

            if (ret == true)
            {
                // Required if user save order while waiting for download
                await navigation.PopToRootAsync(false);
                return true;
            }

            return ret;
        }
    }
}
