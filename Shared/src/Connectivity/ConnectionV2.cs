/*
 * Keeps one shared instance that caches the last connection assessment. It reruns the assessment
 * only when forced, when none exists, when the cached one is older than the configured interval,
 * or when the app is online and the last result had no service connection. An assessment pings the
 * services, can ask the server for device status, and disables the device or refreshes
 * configuration as that status demands. AssessAndAlert adds a prompt loop that lets the user
 * retry, go offline or return to the start page. Initialize must run first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AirServices.DTO.Responses;
using Shared.General;
using Shared.Helpers.Assets;
using Shared.Helpers.Connectivity;
using Shared.Setup;
using Shared.Setup.Config;
using Shared.Views.Startup;
using Shared.WebApi;
using Xamarin.Forms;

namespace Shared.Connectivity
{
    /// <summary>
    /// The ConnectionManager handles the acquisition of connectivity status from
    /// the server, and how long it has been since the last status assessment.
    /// </summary>
    public class ConnectionV2
    {
        /// <summary>
        /// Overwritten from ConnectionCheckFrequencySeconds in Initialize and again at the start of
        /// every assessment, so a settings change takes effect on the next call.
        /// </summary>
        private double assessmentFrequencySeconds = 60; //Defaults to 1m ago.
        private SettingsReader settingsReader; //Settings reader with built-in null-checking.
        private ConnectionStatus status; //Holds the last status result.
        /// <summary>
        /// Created once at type load. Every static member reads and writes this instance, so its
        /// cache and its subscribers are shared app-wide.
        /// </summary>
        private static ConnectionV2 current = new ConnectionV2();

        public delegate void OnConnectionResultDetectedHandler(bool successful);
        public delegate void OnModeChangedHandler();
        /// <summary>
        /// Each holds one handler; Subscribe replaces rather than adds, so only the latest
        /// subscriber is called.
        /// </summary>
        private OnConnectionResultDetectedHandler onConnectionResultDetected;
        private OnModeChangedHandler onModeChanged;

        /// <summary>
        /// Initializes the ConnectionV2 class with some settings.
        /// </summary>
        /// <param name="settings"></param>
        public static void Initialize(Settings settings)
        {
            current.settingsReader = new SettingsReader(settings);
            current.assessmentFrequencySeconds = current.settingsReader.ConnectionCheckFrequencySeconds;
        }

        /// <summary>
        /// Used to subscribe to events sended by the ConnectionManager.
        /// </summary>
        /// <param name="onConnectionResultDetected"></param>
        /// <param name="onModeChanged"></param>
        public static void Subscribe(OnConnectionResultDetectedHandler onConnectionResultDetected, OnModeChangedHandler onModeChanged)
        {
            // Passing null for either handler clears it; the Report methods then do nothing,
            // because they invoke with ?.
            current.onConnectionResultDetected = onConnectionResultDetected;
            current.onModeChanged = onModeChanged;
        }

        /// <summary>
        /// Returns the last ConnectionStatus without performing a new assessment.
        /// </summary>
        /// <returns></returns>
        public static ConnectionStatus GetLast()
        {
            return current.status;
        }

        /// <summary>
        /// This is the static accessor to call the current instance of the ConnectionManager.
        /// This will perform a live connection status assessment.
        /// </summary>
        /// <param name="forceAssessment"></param>
        public static async Task<ConnectionStatus> Assess(bool showStatusMessage = false, bool forceAssessment = false, bool performStatusCheck = true)
        {
            var status = await current.assess(showStatusMessage, forceAssessment, performStatusCheck);
            // A null result means Initialize has not run. The fallback ConnectionStatus has every
            // latency at double.MaxValue, which is not negative, so its HasConnection reads true
            // and its AssessmentTime is default(DateTime).
            if (status == null) return new ConnectionStatus();
            else return status;
        }

        public static async Task<bool> AssessAndAlert(bool showStatusMessage = false, bool forceAssessment = false, bool performStatusCheck = true)
        {
            var proceed = true;
            var currentStatus = await Assess(showStatusMessage, forceAssessment, performStatusCheck);

            // The loop repeats only after the user picks Check Again. If there is a connection, or
            // the app is already offline, no alert is shown and true is returned.
            var checking = true;
            while (checking)
            {
                checking = false;
                if (!currentStatus.HasConnection && !Setup.Settings.Instance.IsOffline)
                {
                    // With no offline data recorded there is nothing to fall back on, so the
                    // choices are to retry or leave; with offline data, the user may switch to
                    // offline mode.
                    if (!Setup.Settings.Instance.Offline.PreviousDataDateTime.HasValue)
                    {
                        var sr = new SettingsReader(Setup.Settings.Instance);
                        var msg = sr.NoConnectionNoDataMessage;
                        if (string.IsNullOrEmpty(msg))
                        {
                            msg = "You do not seem to have a connection to the Internet and you do not have any offline data on your device.";
                            if (sr.OfflineUpdateAfterSend) msg += "\r\nOffline data will be downloaded automatically when you submit your next order.";
                        }

                        if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("No Connection", msg, "Check Again", "Return Home"))
                        {
                            // Forced so that the cache cannot return the same failed result; the
                            // new status is tested again at the top of the loop.
                            currentStatus = await Assess(showStatusMessage, true, true);
                            checking = true;
                        }
                        else
                        {
                            // Replacing MainPage with the splash view discards the current
                            // navigation stack, and false tells the caller not to continue.
                            Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new StartupSplashView());
                            proceed = false;
                        }
                    }
                    else
                    {
                        var sr = new SettingsReader(Setup.Settings.Instance);
                        var msg = sr.NoConnectionWithDataMessage;
                        if (string.IsNullOrEmpty(msg)) msg = "Sorry, but it seems you have no internet connection.  Would you like to enter OFFLINE mode, or return to the HOME page?";

                        if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("No Connection", msg, "Go Offline", "Return Home"))
                        {
                            // Saved before ReportModeChange runs the subscribed handler. proceed
                            // stays true, so the caller continues in offline mode.
                            Setup.Settings.Instance.IsOffline = true;
                            Setup.Settings.Instance.Save();
                            ReportModeChange();
                        }
                        else
                        {
                            Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new StartupSplashView());
                            proceed = false;
                        }
                    }
                }
            }

            return proceed;
        }

        /// <summary>
        /// Public entry to report a connection result.
        /// </summary>
        /// <param name="successful"></param>
        public static void ReportConnectionResult(bool successful)
        {
            current.onConnectionResultDetected?.Invoke(successful);
        }

        public static void ReportModeChange()
        {
            current.onModeChanged?.Invoke();
        }

        /// <summary>
        /// The private assessment that queries the WebApiPing for
        /// how long it takes to reach the services and see if they respond.
        /// </summary>
        /// <param name="forceNewAssessment"></param>
        private async Task<ConnectionStatus> assess(bool showStatusMessage, bool forceNewAssessment, bool performStatusCheck)
        {
            //If the settings are no good, we're done.
            if (settingsReader == null) return null;

            //If we're online and we don't have a connection, we always force a new assesment.
            if (!settingsReader.GetSettings().IsOffline && status != null && !status.HasConnection) forceNewAssessment = true;

            //Resets the assessment frequency.
            assessmentFrequencySeconds = settingsReader.ConnectionCheckFrequencySeconds;
            // Example: with a 60-second interval, a status taken 59 seconds ago is returned
            // unchanged, while one taken 60 seconds ago triggers a new ping because the test is
            // >=.
            if (forceNewAssessment || status == null || DateTime.Now.Subtract(status.AssessmentTime).TotalSeconds >= assessmentFrequencySeconds)
            {
                if (showStatusMessage) await LoadingPage.Show("Checking connection...");
                var pinger = new WebApiPing(settingsReader.GetSettings());

                // Only the service latency is measured. Internet and MOBI are fixed at 1 below, so
                // new assessments always report those two as connected.
                var serviceResult = await pinger.TimeToPingServices();
                var disabled = false;
                var updateconfig = false;
                // When the status check is skipped, disabled and updateconfig stay false, so the
                // device is neither disabled nor reconfigured.
                if (performStatusCheck)
                {
                    StatusResponse result = await pinger.CheckStatus(settingsReader.GetSettings().User);
                    // Disabled is used only when the response was not LocallySet, while
                    // UpdateConfiguration is taken either way.
                    if (!result.LocallySet) disabled = result.Disabled;
                    updateconfig = result.UpdateConfiguration;
                }

                if (showStatusMessage) await LoadingPage.Hide();
                var updated = new ConnectionStatus(1, 1, serviceResult, disabled, updateconfig);

                // Disabling takes precedence: a disabled device does not refresh its
                // configuration, even if the server also asked for it.
                if (updated.IsDisabled)
                {
                    DisableHelper disableHelper = new DisableHelper();
                    disableHelper.DisableDevice();
                }
                else
                {
                    if (updated.UpdateConfiguration)
                    {
                        await refreshConfiguration();
                    }
                }
                status = updated;
            }
            return status;
        }

        private async Task refreshConfiguration()
        {
            await LoadingPage.Show("Refreshing user configuration...");
            WebApiActivate activate = new WebApiActivate();
            // The loading page shown above must be hidden on both outcomes, and each branch hides
            // it itself.
            ActivateResponseRev response = await activate.Configuration(settingsReader.GetSettings().User);
            if (response.Status == 1)
            {
                //Sets any known user properties.
                foreach (Setup.Config.Properties.Info userInfo in response.Configuration.UserInfo)
                {
                    // Merges by key: an existing property gets the new value, an unknown key is
                    // appended, and properties absent from the response are kept.
                    UserProperty property = settingsReader.GetSettings().User.Properties.FirstOrDefault(x => x.Key == userInfo.Key);
                    if (property != null)
                    {
                        property.Value = userInfo.Value;
                    }
                    else
                    {
                        settingsReader.GetSettings().User.Properties.Add(new UserProperty() { Key = userInfo.Key, Value = userInfo.Value });
                    }
                }

                Settings settings = Setup.Settings.Instance;
                settings.Configuration = response.Configuration;
                AssetHelper helper = new AssetHelper(settings);
                // Assets for the new configuration are downloaded before Save, so the settings are
                // written only after the download completes.
                await helper.Download();
                settings.Save();
                await LoadingPage.Hide();
                await App.Current.MainPage.DisplayAlert("Settings Updated", "Your settings have been updated.  The application will need to restart now.\r\n\r\nDon't worry, your orders will all be retained.", "Okay");
                // Replaces the whole page stack with the splash view, matching the restart that
                // the alert announces.
                App.Current.MainPage = new NavigationPage(new StartupSplashView());
            }
            else
            {
                await LoadingPage.Hide();
            }
        }
    }
}
