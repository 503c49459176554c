/*
 * Sends a batch of headers and shows each one as a row whose status its own sender updates. The
 * constructor builds the row models and a parallel list of senders in the same order as the
 * headers. On first appearance the page can archive the settings and database files into a dated
 * zip, and then starts the send without waiting for it. The send checks connectivity, waits for
 * and stops background tasks, runs each sender in turn, restarts background tasks, deletes the
 * temp folder and may offer an offline data download. The sendComplete flag, which is false while
 * a send runs, controls back navigation and the resend that follows a tapped warning.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Shared;
using Shared.Background.Tasks;
using Shared.Commands;
using Shared.Connectivity;
using Shared.Customization;
using Shared.Delegates;
using Shared.Helpers.Navigation;
using Shared.Helpers.Offline;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Base;
using Shared.Ordering.Senders;
using Shared.ServiceInterfaces;
using Shared.Setup;
using Shared.ViewCellModels.Headers;
using Shared.ViewModels.Base;
using Shared.ViewPopups.Offline;
using Xamarin.Forms;

namespace Shared.ViewModels.Sending
{
    public class SendMultipleViewModel : BaseViewModel
    {
        private List<Header> headers = new List<Header>();
        /// <summary>
        /// These are kept in the same order as the Headers row models because each sender's
        /// callbacks point at the row built in the same loop pass.
        /// </summary>
        private List<IHeaderSender> senders = new List<IHeaderSender>();
        /// <summary>
        /// backMethod uses the calling view and header to decide how far to pop the navigation
        /// stack after sending.
        /// </summary>
        private Page callingView = null;
        private Header callingHeader = null;

        /// <summary>
        /// It starts false, so the back command does nothing until the first send has finished or
        /// has stopped for lack of a connection.
        /// </summary>
        private bool sendComplete = false;

        public ObservableCollection<HeaderViewCellModel> Headers { get; set; } = new ObservableCollection<HeaderViewCellModel>();

        public TapCommand BackCommand { get; set; }
        public TapCommand HeaderTappedCommand { get; set; }

        public SendMultipleViewModel(INavigation navigation, List<Header> headers, Header callingHeader, Page callingView)
            : base(navigation)
        {
            this.callingHeader = callingHeader;
            this.callingView = callingView;

            this.headers.AddRange(headers);

            foreach (Header header in headers)
            {
                // This is an exact type match, so a subclass of AR takes the order branch below.
                if (header.GetType() == typeof(AR))
                {
                    AR ar = (header as AR);

                    SendARViewCellModel vchm = new SendARViewCellModel(ar);

                    ARSender aSender = new ARSender(settings, ar);
                    // The sender reports progress straight into this row's model, so each row
                    // shows only its own header's status.
                    aSender.OnStatusTextChanged = new Delegates.Delegates.OnStatusTextChangedDelegate(vchm.StatusTextChanged);
                    aSender.OnStatusChanged = new Delegates.Delegates.OnStatusChangedDelegate(vchm.StatusChanged);

                    Headers.Add(vchm);
                    senders.Add(aSender);
                }
                else
                {
                    Order order = (header as Order);

                    SendOrderViewCellModel vchm = new SendOrderViewCellModel(order);
                    Headers.Add(vchm);

                    // The null-conditional call gives null when no customizer is set, and the
                    // default OrderSender is then used.
                    ICustomSender cSender = App.Customizer?.GetSender();

                    if (cSender != null)
                    {
                        // The custom sender is initialized with the settings and order before its
                        // callbacks are wired. It is then handled only through IHeaderSender.
                        cSender.Initialize(settings, order);
                        ((IHeaderSender)cSender).OnStatusTextChanged = new Delegates.Delegates.OnStatusTextChangedDelegate(vchm.StatusTextChanged);
                        ((IHeaderSender)cSender).OnStatusChanged = new Delegates.Delegates.OnStatusChangedDelegate(vchm.StatusChanged);

                        senders.Add(cSender as IHeaderSender);
                    }
                    else
                    {
                        OrderSender oSender = new OrderSender(settings, order);
                        oSender.OnStatusTextChanged = new Delegates.Delegates.OnStatusTextChangedDelegate(vchm.StatusTextChanged);
                        oSender.OnStatusChanged = new Delegates.Delegates.OnStatusChangedDelegate(vchm.StatusChanged);

                        senders.Add(oSender);
                    }
                }
            }

            BackCommand = new TapCommand(backMethod, 1000);
            HeaderTappedCommand = new TapCommand(headerTappedMethod, 1000);
        }

        public override void ViewAppearing(bool firstApperance)
        {
            // This runs only on first appearance, so coming back to this page does not archive or
            // send again.
            if (firstApperance)
            {
                SettingsReader reader = new SettingsReader(settings);
                // The archive step zips the settings file and the database file into the archive
                // folder before anything is sent.
                if (reader.ArchiveDBOnSend)
                {
                    //Backup database files to archive folder
                    try
                    {
                        IFileSystem fileSystem = DependencyService.Get<IFileSystem>();

                        //files/folders to archive
                        var filesForArchive = new List<string>();
                        filesForArchive.Add(fileSystem.Path + "/settings_v2.xml");
                        filesForArchive.Add(fileSystem.Path + "/bellabex.db");

                        //create archive folder if it doesn't already exist
                        fileSystem.CreateFolder(fileSystem.ArchivePath + "/dbarchive");

                        //cleanup old archive files
                        var cleanupFiles = fileSystem.GetFiles(fileSystem.ArchivePath + "/dbarchive");
                        foreach (var cleanupFile in cleanupFiles)
                        {
                            DateTime dateModified = fileSystem.GetFileModified(cleanupFile);
                            // Old zips are removed by age. For example, with ArchiveDBCleanupDays
                            // set to 7, a zip last modified 8 days ago is deleted and one from 3
                            // days ago is kept. With a value of 0, every existing zip is deleted.
                            if (DateTime.Now.Subtract(dateModified).TotalDays >= reader.ArchiveDBCleanupDays)
                            {
                                fileSystem.Delete(cleanupFile);
                            }
                        }

                        //determine UserId for use in filenam
                        var userId = settings.User.Properties.FirstOrDefault(x => x.Key.ToLower() == "userid");
                        var userName = "";
                        if (userId != null)
                        {
                            userName = userId.Value;
                        }
                        else
                        {
                            userName = "unknown";
                        }

                        //create archive filename with date/time/userId
                        string destinationArchiveFileName = fileSystem.ArchivePath + "/dbarchive/" + DateTime.Now.ToString("yyyyMMddhhmmss") + "_" + userName + ".zip";

                        //zip files and save
                        fileSystem.ZipFiles(filesForArchive.ToArray(), destinationArchiveFileName);

                        //get file size
                        long fileSize = fileSystem.GetFileSize(destinationArchiveFileName);

                        //activeDb archive copy zip file created successfully
                    }
                    catch ( Exception )
                    {
                        //activeDb archive copy zip file failed
                    }
                }

                // send is async void, so ViewAppearing continues to base.ViewAppearing before the
                // send finishes.
                send();
            }

            base.ViewAppearing(firstApperance);
        }

        /// <summary>
        /// When singleHeaderToSend is null every sender runs. Otherwise only the sender whose
        /// Header is that same object runs.
        /// </summary>
        private async void send(Header singleHeaderToSend = null)
        {
            sendComplete = false;

            // A connection is treated as missing when it is disabled or needs a configuration
            // update. In that case the method marks itself complete at once, so back navigation
            // works and nothing is sent.
            ConnectionStatus status = await ConnectionV2.Assess(false, true, true);
            bool hasConnection = status.HasConnection;
            if (status.IsDisabled || status.UpdateConfiguration)
                hasConnection = false;
            if (!hasConnection)
            {
                sendComplete = true;
                return;
            }

            // Background work is first allowed to finish and then stopped, so it does not run at
            // the same time as the senders.
            await BackgroundTaskHandler.AwaitCompletion(null);
            await BackgroundTaskHandler.Stop(10000);

            // Senders run one after another, each awaited, in the order of the original header
            // list.
            foreach (IHeaderSender sender in senders)
            {
                if (singleHeaderToSend == null || singleHeaderToSend == sender.Header)
                {
                    string confirmation = await sender.Send();

                    // Post-send customization runs only after a non-empty confirmation, when a
                    // customizer exists, and only for Order headers.
                    if (!string.IsNullOrEmpty(confirmation) && App.Customizer != null)
                    {
                        ICustomPostSend cSender = App.Customizer?.GetPostSend();
                        if (cSender != null)
                        {
                            if (sender.Header is Order)
                                await cSender.Perform(sender.Header as Order);
                        }
                    }
                }
            }

            // The background handler is restarted in non-aggressive mode once all selected senders
            // have returned.
            BackgroundTaskHandler.Aggressive = false;
            BackgroundTaskHandler.Start();

            //clean up
            try
            {
                // Failures while deleting the temp folder are ignored, so they do not keep
                // sendComplete from being set.
                var tempFolderPath = DependencyService.Get<IFileSystem>().Path + "/temp";
                DependencyService.Get<IFileSystem>().DeleteFolder(tempFolderPath);
            }
            catch
            {

            }

            // This setting is read from Settings.Instance instead of the settings field.
            SettingsReader sReader = new SettingsReader(Settings.Instance);
            if (sReader.OfflineUpdateAfterSend)
            {
                //Automatic background update logic
                OfflineHelper h = new OfflineHelper(navigation, settings);
                // The download popup is shown only when the offline helper reports newer data.
                if (await h.IsDataNew())
                {
                    await OfflineDownloadPopup.Show(new OfflineDownloadPopup.OfflineDownloadParameters(settings.User, 1, false, null, false));
                }
            }

            sendComplete = true;
        }

        /// <summary>
        /// A row tap finds the header behind either row type and shows its most serious alert. An
        /// error comes before a warning, and a warning comes before a message.
        /// </summary>
        private async void headerTappedMethod(object obj)
        {
            if (obj == null)
                return;

            Header header = null;
            if (obj.GetType() == typeof(SendARViewCellModel))
            {
                header = (obj as SendARViewCellModel).Header;
            }
            else if (obj.GetType() == typeof(SendOrderViewCellModel))
            {
                header = (obj as SendOrderViewCellModel).Header;
            }

            // Each lookup takes the first alert whose type matches case-insensitively.
            Alert error = header.Alerts.FirstOrDefault(x => x.Type.ToLower() == "error");
            Alert warning = header.Alerts.FirstOrDefault(x => x.Type.ToLower() == "warning");
            Alert message = header.Alerts.FirstOrDefault(x => x.Type.ToLower() == "message");

            if (error != null)
            {
                // An error shows a single button, labelled with OptionNo or with OptionYes when
                // OptionNo is empty.
                string option = error.OptionNo;
                if (string.IsNullOrEmpty(option))
                    option = error.OptionYes;

                DisplayAlert("Error", error.Message, option);
            }
            else if (warning != null)
            {
                // The answer is stored as the warning's Bypassed flag and saved before any resend,
                // so the resend sees the bypass.
                bool yes = await DisplayAlert("Warning", warning.Message, warning.OptionYes, warning.OptionNo);
                warning.Bypassed = yes;
                header.ForceSave();

                if (yes)
                {
                    // A send still running finishes first, so the resend does not run beside it.
                    while (!sendComplete)
                    {
                        await Task.Delay(100);
                    }
                    // This resends only the tapped header, using the single-header filter in send.
                    send(header);
                }
            }
            else if (message != null)
            {
                await DisplayAlert("Message", message.Message, message.OptionNo);
            }
        }

        public override string SecondaryHeaderDisplayString
        {
            get
            {
                return "SENDING";
            }
        }

        /// <summary>
        /// Back taps are ignored while a send is running.
        /// </summary>
        private async void backMethod()
        {
            if (sendComplete)
            {
                // If the calling header is still unsent, the page pops back to the calling view
                // and then removes that view too. Otherwise it returns to the root page.
                if (callingHeader != null && !callingHeader.Sent && callingView != null)
                {
                    NavigationHelper n = new NavigationHelper(navigation);

                    //pop back to OrderView
                    await n.PopToPage(callingView);

                    //Then pop OrderView off stack
                    await navigation.PopAsync(false);
                }
                else
                {
                    navigation.PopToRootAsync(false);
                }
            }
        }
    }
}
