/*
 * Manages submitting a single order in two phases: prepare checks connectivity, pauses background
 * tasks and calls the sender's Prepare, and then Finish returns a confirmation number. Bound
 * properties drive the screen's status text, background colour, exit label and progress state as
 * the phases move on. When preparation fails, the header's alerts that need attention are shown,
 * and the alert option the user picks becomes an action: resend, exit, go to the cart or the
 * dashboard, or open an item list. The sendingStarted, sendingComplete and Cancelled flags decide
 * whether back cancels a running send, goes to the root page or asks before leaving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AirServices.DTO.Responses;
using Shared;
using Shared.Background.Tasks;
using Shared.Commands;
using Shared.Connectivity;
using Shared.Customization;
using Shared.Delegates;
using Shared.Enums;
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
using Shared.Views.Dashboards;
using Shared.Views.Items;
using Shared.Views.Ordering;
using Shared.WebApi;
using Shared.WebApi.Objects;
using Xamarin.Forms;

namespace Shared.ViewModels.Sending
{
    public class SendSingleViewModel : BaseViewModel
    {
        private Header header = null;
        private string statusText = null;
        private bool isReadyToSend = false;
        private bool isPreparingToSend = false;
        private Color backColor = Color.Transparent;

        /// <summary>
        /// The sender is either the customizer's sender or a default OrderSender, and it is created
        /// once per page.
        /// </summary>
        private IHeaderSender sender = null;

        /// <summary>
        /// sendingStarted becomes true when prepare begins. It is cleared when the connection check
        /// fails, when preparation fails or when Finish returns no confirmation.
        /// </summary>
        private bool sendingStarted = false;
        private bool sendingComplete = false;
        private bool preparingComplete = false;

        /// <summary>
        /// This handler is invoked before the base back action whenever the user leaves without a
        /// finished send.
        /// </summary>
        private Delegates.Delegates.OnBackDelegate onBackHandler;
        private bool sendImmediately = false;

        /// <summary>
        /// The label moves from BACK to CANCEL on submit, then to DONE after the finish attempt or
        /// to EXIT if preparation does not pass.
        /// </summary>
        public string ExitText { get => exitText; set { exitText = value;NotifyPropertyChanged("ExitText");} }
        private string exitText = "BACK";

        public bool IsExitVisible { get => isExitVisible; set { isExitVisible = value; NotifyPropertyChanged("IsExitVisible"); } }
        private bool isExitVisible = true;

        /// <summary>
        /// This is hidden once SUBMIT is tapped and is not shown again in this class.
        /// </summary>
        public bool IsWarningVisible { get => isWarningVisible; set { isWarningVisible = value; NotifyPropertyChanged("IsWarningVisible"); } }
        private bool isWarningVisible = true;

        public override string SecondaryHeaderDisplayString
        {
            get
            {
                return "SUBMIT YOUR ORDER";
            }
        }

        /// <summary>
        /// StatusText raises a change notification only when the text actually changes.
        /// IsReadyToSend and IsPreparingToSend raise one on every set.
        /// </summary>
        public string StatusText
        {
            get
            {
                return statusText;
            }
            set
            {
                if (statusText != value)
                {
                    statusText = value;
                    NotifyPropertyChanged("StatusText");
                }
            }
        }

        public bool IsReadyToSend
        {
            get
            {
                return isReadyToSend;
            }
            set
            {
                isReadyToSend = value;
                NotifyPropertyChanged("IsReadyToSend");
            }
        }

        public bool IsPreparingToSend
        {
            get
            {
                return isPreparingToSend;
            }
            set
            {
                isPreparingToSend = value;
                NotifyPropertyChanged("IsPreparingToSend");
            }
        }

        public Color BackColor
        {
            get
            {
                return backColor;
            }
            set
            {
                if (backColor != value)
                {
                    backColor = value;
                    NotifyPropertyChanged("BackColor");
                }
            }
        }

        public OrderViewCellModel OrderModel { get; set; }
        public TapCommand SubmitCommand { get; set; }

        /// <summary>
        /// The header is used as an Order throughout. The sender's three callbacks are wired to
        /// this view model.
        /// </summary>
        public SendSingleViewModel(INavigation navigation, Header header, Delegates.Delegates.OnBackDelegate onExit, bool sendImmediately)
            : base(navigation)
        {
            this.header = header;
            this.onBackHandler = onExit;
            this.sendImmediately = sendImmediately;

            Order order = (header as Order);

            // OrderModel wraps the order so the page can show its details.
            OrderModel = new OrderViewCellModel(order);

            ICustomSender cSender = App.Customizer?.GetSender();

            if (cSender != null)
            {
                cSender.Initialize(settings, order);
                sender = (IHeaderSender)cSender;
            }
            else
            {
                sender = new OrderSender(settings, order);
            }

            sender.OnStatusTextChanged = new Delegates.Delegates.OnStatusTextChangedDelegate(StatusTextChanged);
            sender.OnStatusChanged = new Delegates.Delegates.OnStatusChangedDelegate(StatusChanged);
            // Only the counter callback changes what is shown. The status text and status handlers
            // below have empty bodies.
            sender.OnCounterChanged = new Delegates.Delegates.OnCounterChangedDelegate(CounterChanged);

            SubmitCommand = new TapCommand(submitMethod, 1000);
        }

        /// <summary>
        /// The status and flags are reset on every appearance. sendImmediately is cleared here, so
        /// only the first appearance can submit automatically, and later appearances go through
        /// begin.
        /// </summary>
        public override void ViewAppearing(bool firstApperance)
        {
            StatusText = "When you are ready to send this order, please tap SUBMIT below.";
            IsPreparingToSend = false;
            IsReadyToSend = false;

            if (sendImmediately)
            {
                sendImmediately = false;
                sendingStarted = false;
                IsPreparingToSend = false;
                IsReadyToSend = true;
                BackColor = Color.Transparent;

                submitMethod();
            }
            else
            {
                begin();
            }

            base.ViewAppearing(firstApperance);
        }

        /// <summary>
        /// After a 250 ms delay, this returns the page to its ready state with SUBMIT enabled. It
        /// is also called when the user comes back from the item list opened by the items action.
        /// </summary>
        private async void begin()
        {
            await Task.Delay(250);

            StatusText = "When you are ready to send this order, please tap SUBMIT below.";
            sendingStarted = false;
            IsPreparingToSend = false;
            IsReadyToSend = true;
            BackColor = Color.Transparent;
        }
        
        /// <summary>
        /// Returns false when no usable connection exists or when sender.Prepare fails. It sets
        /// sendingStarted at the start, so a back tap during preparation cancels the send.
        /// </summary>
        private async Task<bool> prepare()
        {
            BackColor = Color.Transparent;
            preparingComplete = false;
            IsExitVisible = false;
            IsPreparingToSend = true;
            IsReadyToSend = false;
            sendingStarted = true;

            StatusText = "Checking internet connectivity...";

            ConnectionStatus status = await ConnectionV2.Assess(false, true, true);
            bool hasConnection = status.HasConnection;
            // A connection that is disabled or that needs a configuration update counts as no
            // connection.
            if (status.IsDisabled || status.UpdateConfiguration)
                hasConnection = false;
            if (!hasConnection)
            {
                StatusText = "You don't seem to have an internet connection.  Please find a better location and try again.";
                IsPreparingToSend = false;
                sendingStarted = false;
                return false;
            }

            StatusText = "Preparing order to send...";

            // Background tasks are stopped so they do not run during the sender's Prepare call.
            await BackgroundTaskHandler.Stop(10000);

            //Set exit button visible in the event we get some kind of problem response
            IsExitVisible = true;

            //Prepare (retrieve key values)
            bool prepared = await sender.Prepare();

            //Reset exit visibility
            IsExitVisible = false;
            await Task.Delay(100);

            // Background tasks restart whether Prepare succeeded or not.
            BackgroundTaskHandler.Aggressive = false;
            BackgroundTaskHandler.Start();

            IsPreparingToSend = false;

            if (!prepared)//We could not prepare due to some kind of exception.  This could be alerts on the header or items.  These get handled separately
            {
                // handlePrepareFailureResponse is async void and is not awaited, so prepare
                // returns false before the user has answered any alert.
                handlePrepareFailureResponse();
            }

            preparingComplete = true;
            return prepared;
        }

        /// <summary>
        /// Takes the first alert of each type that needs attention and acts on the most serious
        /// one: error, then warning, then message. A cancelled sender clears all three, so it falls
        /// through to the status-text branch.
        /// </summary>
        private async void handlePrepareFailureResponse()
        {
            //Handle the exception
            Alert error = header.Alerts.FindAll(x => x.AttentionRequired && x.Type.ToLower() == "error").FirstOrDefault();
            Alert warning = header.Alerts.FindAll(x => x.AttentionRequired && x.Type.ToLower() == "warning").FirstOrDefault();
            Alert message = header.Alerts.FindAll(x => x.AttentionRequired && x.Type.ToLower() == "message").FirstOrDefault();

            OptionAction action = null;

            if (sender.Cancelled)
            {
                error = null;
                warning = null;
                message = null;
            }
            
            if (error != null)
            {
                // This is red at half opacity.
                BackColor = new Color(1, 0, 0, 0.5);

                string option = error.OptionNo;
                if (string.IsNullOrEmpty(option))
                    option = error.OptionYes;

                await DisplayAlert("There seems to be a problem...", error.Message, option);

                // An error goes on with its NoAction, whatever button label was shown.
                action = error.NoAction;
            }
            else if (warning != null)
            {
                BackColor = Color.Orange;

                bool yes = await DisplayAlert("You might be interested to know...", warning.Message, warning.OptionYes, warning.OptionNo);

                // For a warning, the user's answer chooses between the YesAction and the NoAction.
                if (yes)
                    action = warning.YesAction;
                else
                    action = warning.NoAction;

                // Bypass is read from the chosen action when one is set.
                if (action != null)
                    warning.Bypassed = action.Bypass;
                // The header is saved even when no action is set, so the alert state is kept.
                header.ForceSave();
            }
            else if (message != null)
            {
                BackColor = Color.Yellow;

                string option = message.OptionYes;
                if (string.IsNullOrEmpty(option))
                    option = message.OptionNo;

                await DisplayAlert("Message", message.Message, option);

                // A message goes on with its YesAction after it is dismissed.
                action = message.YesAction;
            }
            else
            {
                BackColor = new Color(1, 0, 0, 0.5);

                if (sender.Cancelled)
                {
                    StatusText = "Your order send was cancelled.  You'll have to re-submit for the order to be sent.";
                    // After a cancellation SUBMIT is enabled again. A plain preparation failure
                    // leaves it disabled.
                    IsReadyToSend = true;
                }
                else
                {
                    StatusText = "Sorry, but it looks like there was a problem preparing your order.";
                }
            }

            // With both flags cleared, a back tap asks for confirmation before leaving.
            sendingComplete = false;
            sendingStarted = false;

            //Perform the chosen action
            if (action != null)
            {
                // The action name is matched in lower case. A name not listed here does nothing.
                switch (action.Action.ToLower())
                {
                    case "send":
                        // "send" runs the full submit flow again, including the archive step and
                        // prepare.
                        submitMethod();
                        break;
                    case "exit":
                        onBackHandler?.Invoke();
                        base.BackMethod();
                        break;
                    case "cart":
                        NavigationHelper n = new NavigationHelper(navigation);
                        // "cart" pops back to the OrderView if it is on the stack, or else to the
                        // order dashboard, and then removes one more page.
                        bool exists = n.ExistsInStack(typeof(OrderView));
                        if (!exists)
                        {
                            //pop back to order dashboard
                            await n.PopToViewType(typeof(OrderDashboardView));
                        }
                        else
                        {
                            //pop back to OrderView
                            await n.PopToViewType(typeof(OrderView));
                        }

                        //Then pop OrderView off stack
                        await navigation.PopAsync(false);
                        break;
                    case "dashboard":
                        NavigationHelper n1 = new NavigationHelper(navigation);
                        // "dashboard" pops to the order dashboard and then removes one more page.
                        await n1.PopToViewType(typeof(OrderDashboardView));
                        //Then pop OrderView off stack
                        await navigation.PopAsync(false);

                        break;
                    case "items":
                        await ShowWaitScreen("retrieving items...");

                        List<Category> itemCategories = new List<Category>();
                        // The action's properties are treated as category IDs. The last one
                        // becomes the category shown in the result list.
                        foreach (string id in action.Properties)
                        {
                            itemCategories.Add(new Category() { ID = id });
                        }

                        Filter filter = new Filter(itemCategories);
                        WebApiItem webApiItem = new WebApiItem(settings);
                        ItemSearchResponseRev items = await webApiItem.Search(settings.User, header as Order, filter, "");

                        CheckOrderResultItemListView resultsView = new CheckOrderResultItemListView(header as Order, itemCategories.Last(), filter, items.ItemSetDisplay, items.ItemDetails);
                        // Returning from the item list by done or back resets this page to its
                        // ready state through begin.
                        resultsView.OnDone = (object o) => { begin(); };
                        resultsView.OnBack = () => { begin(); };

                        await navigation.PushAsync(resultsView, false);

                        await HideWaitScreen();
                        break;
                }
            }
        }

        
        /// <summary>
        /// Status updates from the counter are skipped while a cancellation is in progress. For
        /// example, a counter of 3 shows "3 items remaining...".
        /// </summary>
        public void CounterChanged(int counter)
        {
            if (!sender.Cancelling)
                StatusText = "Completing synchronization process.\r\n\r\n" + counter.ToString() + " items remaining...";
        }

        public void StatusTextChanged(string text)
        {
        }

        public void StatusChanged(Shared.Enums.Status status)
        {
        }
        
        /// <summary>
        /// Checks its cases in order. A finished send goes to the root page, and a started send
        /// that is not cancelled is cancelled. The last branch is reached when the send is not
        /// complete and either has not started or was cancelled, and it asks before leaving.
        /// </summary>
        public override async void BackMethod()
        {
            if (sendingComplete)
            {
                navigation.PopToRootAsync();
            }
            else if (sendingStarted && !sender.Cancelled)//on send, but not complete
            {
                await cancel();
            }
            else if (!sendingStarted || sendingComplete || sender.Cancelled)
            {
                bool yes = await DisplayAlert("Leave?", "Are you sure you want to exit this screen?  Your order has NOT bet submitted yet.", "Yes, exit", "No, stay here");
                if (yes)
                {
                    onBackHandler?.Invoke();
                    base.BackMethod();
                }
            }
        }
        
        /// <summary>
        /// Hides the exit button while the sender cancels. It then raises a change notification
        /// with a null name, which refreshes every binding.
        /// </summary>
        private async Task cancel()
        {
            IsExitVisible = false;
            StatusText = "Cancelling...\r\n\r\nThis may take a moment.";

            await sender.Cancel();
            await Task.Delay(250);

            NotifyPropertyChanged(null);
        }

        /// <summary>
        /// Runs the whole send. It sets the exit label, optionally archives the settings and
        /// database files, calls prepare, and finishes the order only when preparation passed and
        /// no cancellation is pending.
        /// </summary>
        private async void submitMethod()
        {
            ExitText = "CANCEL";
            IsWarningVisible = false;

            SettingsReader reader = new SettingsReader(settings);
            if (reader.ArchiveDBOnSend)
            {
                //Backup database files to archive folder
                try
                {
                    // The short delay comes before the archive work begins.
                    await Task.Delay(250);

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
                        // Old zips are removed by age. For example, with ArchiveDBCleanupDays set
                        // to 7, a zip last modified 8 days ago is deleted. With a value of 0,
                        // every existing zip is deleted.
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
                catch ( Exception ex)
                {
                    //activeDb archive copy zip file failed
                }
            }

            // Cancelling and Cancelled are checked after prepare, so a cancel made during
            // preparation stops the finish step.
            if (await prepare() && !sender.Cancelling && !sender.Cancelled)
            {
                IsExitVisible = false;
                IsPreparingToSend = true;
                IsReadyToSend = false;
                StatusText = "Submitting your order...";

                await Task.Delay(100);

                // A null or empty confirmation counts as a failed submit.
                string confirmation = await sender.Finish();
                if (string.IsNullOrEmpty(confirmation))
                {
                    BackColor = new Color(1, 0, 0, 0.5);
                    StatusText = "Sorry, but there was a problem submitting your order.  Please try again later.";
                    // Clearing sendingStarted makes a later back tap ask for confirmation instead
                    // of cancelling.
                    sendingStarted = false;
                }
                else
                {
                    BackColor = Color.LightGreen;
                    StatusText = "Your order was submitted successfully!\r\n\r\nYour confirmation number is\r\n\r\n" + confirmation;
                    // With sendingComplete set, a back tap goes straight to the root page.
                    sendingComplete = true;

                    //clean up
                    try
                    {
                        var tempFolderPath = DependencyService.Get<IFileSystem>().Path + "/temp";
                        DependencyService.Get<IFileSystem>().DeleteFolder(tempFolderPath);
                    }
                    catch
                    {

                    }

                    // This setting is read from Setup.Settings.Instance instead of the settings
                    // field.
                    reader = new SettingsReader(Setup.Settings.Instance);
                    if (reader.OfflineUpdateAfterSend)
                    {
                        //Automatic background update logic
                        OfflineHelper h = new OfflineHelper(navigation, settings);
                        // The offline download popup appears only when newer offline data exists.
                        if (await h.IsDataNew())
                        {
                            await OfflineDownloadPopup.Show(new OfflineDownloadPopup.OfflineDownloadParameters(settings.User, 1, false, null, false));
                        }
                    }
                }

                IsPreparingToSend = false;
                ExitText = "DONE";
            }
            else
            {
                // Failed or cancelled preparation only changes the label to EXIT. The status and
                // colour set during prepare stay as they are.
                ExitText = "EXIT";
            }

            //Exit button is available after send command returns
            IsExitVisible = true;
        }
    }
}
