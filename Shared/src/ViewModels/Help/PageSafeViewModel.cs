/*
 * Drives a recovery screen that can zip local app data and upload it as a support report. The
 * constructor records whether the app failed to start and rewrites error.txt with the failure
 * message; that file is later one of the zipped files. After a startup failure, back navigation is
 * blocked, and the activate button appears only once a report has been submitted; activate then
 * opens the user setup slideout. Submit shows a wait screen, zips whichever files exist and
 * uploads the zip over FTP, using credentials from settings or built-in fallbacks. It then reports
 * success or failure.
 */
using Forms9Patch;
using Shared.Commands;
using Shared.ServiceInterfaces;
using Shared.Setup;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Shared.ViewModels.Help
{
    public class PageSafeViewModel : Shared.ViewModels.Base.BaseViewModel
    {
        /// <summary>
        /// Set once by the constructor. It chooses the message text and gates both back navigation
        /// and the activate button.
        /// </summary>
        private bool startupFailure;
        /// <summary>
        /// Becomes true only after a successful upload; combined with startupFailure it makes
        /// ShowActivateButton true.
        /// </summary>
        private bool reportSubmitted;

        public string Message
        {
            get
            {
                if (startupFailure)
                {
                    return "There seems to be a problem starting the application.\r\n\r\nTap the button below to submit a report for additional assistance.";
                }
                return "Are you experiencing issues with the application?\r\n\r\nTap the button below to submit a report for additional assistance.";
            }
        }

        public string Error { get; set; }

        public string Line { get; set; }

        public bool ShowBackButton
        {
            get
            {
                if (this.startupFailure) return false;
                return true;
            }
        }
        public bool ShowActivateButton
        {
            get
            {
                if (this.startupFailure && this.reportSubmitted) return true;
                return false;
            }
        }

        public TapCommand SubmitCommand { get; set; }
        public TapCommand ActivateCommand { get; set; }

        public PageSafeViewModel(INavigation navigation, bool startupFailure, string failureMessage, string lastMessage) : base(navigation)
        {
            this.startupFailure = startupFailure;
            this.Error = failureMessage;
            this.Line = lastMessage;

            // Any old error.txt is deleted first so a stale failure is not sent with a new report.
            // File errors here are swallowed so the page still builds.
            try
            {
                IFileSystem fileSystem = DependencyService.Get<IFileSystem>();
                fileSystem.Delete(fileSystem.Path + "/error.txt");
                // With an empty failure message no error.txt is written, and submitMethod then
                // leaves it out of the zip.
                if (!string.IsNullOrEmpty(failureMessage))
                {
                    fileSystem.WriteAllText(fileSystem.Path + "/error.txt", failureMessage);
                }
            }
            catch
            {
                
            }

            SubmitCommand = new TapCommand(submitMethod);
            ActivateCommand = new TapCommand(activateMethod);
        }

        public override void BackMethod()
        {
            // During a startup failure back is ignored, which keeps the user on this page.
            if (this.startupFailure) return;
            base.BackMethod();
        }

        private async void submitMethod()
        {
            string error_title = "Failed";
            string error_message = "Sorry, but we were unable to submit an error report.  Please make sure you have an internet connection.";

            // 0 means success and the catch sets 1. The switch after the try shows the failure
            // alert, so the wait screen is hidden on both paths.
            int action = 0;

            await ShowWaitScreen("preparing upload report...");
            await Task.Delay(250);

            try
            {
                IFileSystem fileSystem = DependencyService.Get<IFileSystem>();

                // Null when no UserId property exists. The string concatenation then yields a file
                // named "_report.zip" in the app folder.
                var user_id = settings.User.Properties.FirstOrDefault(x => x.Key == "UserId")?.Value;

                string zip_file = fileSystem.Path + "/" + user_id + "_report.zip";
                fileSystem.Delete(zip_file);

                var local_files = new[]
                {
                    fileSystem.Path + "/bellabex.db",
                    fileSystem.Path + "/settings_v2.xml",
                    fileSystem.Path + "/error.txt"
                };

                List<string> files = new List<string>();

                // Only files that exist are zipped. For example, if error.txt was never written,
                // the archive holds just the other two files.
                foreach (var file in local_files)
                {
                    if (fileSystem.FileExists(file))
                        files.Add(file);
                }

                fileSystem.ZipFiles(files.ToArray(), zip_file);

                SettingsReader settingsReader = new SettingsReader(settings);
                string url = settingsReader.SafeModeURL;
                string file_name = zip_file;
                string user = settingsReader.SafeModeUser;
                string pass = settingsReader.SafeModePass;

                // Each empty setting falls back to a built-in value. The default URL appends the
                // client name with spaces turned into underscores, so "North Shop" becomes
                // "North_Shop".
                if (string.IsNullOrEmpty(url))
                {
                    url = "ftp://reports.example/" + settingsReader.ClientName.Replace(" ", "_");
                }
                if (string.IsNullOrEmpty(user))
                {
                    user = "safemodeuser";
                }
                if (string.IsNullOrEmpty(pass))
                {
                    pass = "<SAFE_MODE_PASSWORD>";
                }

                await ShowWaitScreen("uploading report...");
                await Task.Delay(250);

                DependencyService.Get<IFtpWebRequest>().Upload(url, file_name, user, pass);
                // The zip is deleted only after a successful upload. On failure it stays until the
                // next submit, which deletes it first.
                fileSystem.Delete(zip_file);

                reportSubmitted = true;
                // ShowActivateButton is computed, so its change has to be raised here by hand for
                // the button to appear.
                NotifyPropertyChanged(nameof(ShowActivateButton));

                await DisplayAlert("Complete", "The report has been uploaded.", "Okay");
            }
            catch (Exception)
            {
                action = 1;
            }

            switch (action)
            {
                case 1:
                    await DisplayAlert(error_title, error_message, "Okay");
                    break;
            }

            // Reached after both success and failure, so the wait screen is dismissed on either
            // path.
            await HideWaitScreen();
        }

        private void activateMethod()
        {
            SlideoutAction("user setup");
        }
    }
}
