/*
 * Decides where the app gets its latest-version information and how it sends the user to an
 * update, using settings read through SettingsReader. Check asks the web API for the current
 * user's version when "version check method" is exactly "procedure", and otherwise asks the
 * platform IDevice service. ShowUpdatePage opens the platform's update page or a configured URI,
 * depending on "version location".
 */
using AirServices.DTO.Responses;
using Shared.ServiceInterfaces;
using Shared.Setup;
using Shared.WebApi;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Shared.Setup.Config
{
    public class DeviceVersion
    {
        private Settings settings;
        private SettingsReader settingsReader;

        public DeviceVersion(Settings settings)
        {
            this.settings = settings;
            // The reader wraps the same Settings object, so the settings field and the reader
            // always see the same configuration.
            settingsReader = new SettingsReader(settings);
        }

        public async Task<DeviceVersionInfo> Check()
        {
            DeviceVersionInfo versionInfo = null;
            // Case-sensitive equality: the reader's default "store", "Procedure" and any other
            // value all take the device branch.
            if (settingsReader.VersionCheckMethod == "procedure")
            {
                //check within the procedure
                WebApiVersion api = new WebApiVersion();
                VersionResponse response = await api.Check(settings.User);
                // A null response leaves versionInfo null, so callers of Check must handle a null
                // result.
                if(response != null)
                {
                    versionInfo = response.Version;
                }
            }
            else
            {
                //check with the device
                versionInfo = await DependencyService.Get<IDevice>().GetLatestVersion();
            }
            return versionInfo;
        }

        public void ShowUpdatePage()
        {
            // Any exception, such as a UriFormatException from a malformed location, is swallowed
            // by the empty catch, so a failed open does nothing.
            try
            {
                // An empty location or "store" in any letter case uses the platform update page;
                // anything else must parse as a URI.
                if (
                    string.IsNullOrEmpty(settingsReader.VersionLocation) ||
                    settingsReader.VersionLocation.ToLower() == "store")
                {
                    //default
                    DependencyService.Get<IDevice>().ShowUpdatePage();
                }
                else
                {
                    //location specified
                    Xamarin.Forms.Device.OpenUri(new Uri(settingsReader.VersionLocation));
                }
            }
            catch { }
        }
    }
}
