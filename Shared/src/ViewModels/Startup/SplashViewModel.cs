/*
 * Runs the app's startup sequence behind the splash screen and then decides which page becomes the
 * main page. The constructor fires init without awaiting it. init applies pending settings and
 * database updates and resets the static background task handler. It then loads theme resources
 * from settings, requeues unsynced orders, items, ARs, payments and favorites, and restarts the
 * handler. Activated devices go on to the disabled screen, the dashboard or the header list, while
 * other devices are taken through permission prompts to supplier activation. Each step appends a
 * label to startupTrace, and any exception opens the safe-mode page with that trace, so its last
 * entry marks the step that was running.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Shared.Background.Factories;
using Shared.Background.Tasks;
using Shared.Connectivity;
using Shared.Data.Repositories;
using Shared.Helpers.Connectivity;
using Shared.Mapping;
using Shared.Ordering.Elements;
using Shared.Ordering.Favorites;
using Shared.Ordering.Headers;
using Shared.Permissions;
using Shared.ServiceInterfaces;
using Shared.Setup;
using Shared.Setup.Config;
using Shared.Views;
using Shared.Views.Activation;
using Shared.Views.Dashboards;
using Shared.Views.Headers;
using Shared.Views.Help;
using Shared.Views.Startup;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Shared.ViewModels.Startup
{
    public class SplashViewModel : Base.BaseViewModel
    {
        /// <summary>
        /// Static, so it is shared by every instance; init clears it before each run, so it only
        /// holds the current startup's steps.
        /// </summary>
        public static List<string> startupTrace = new List<string>();

        //Standard
        public string Version
        {
            get
            {
                return this.settings.User.Version;
            }
        }

        /// <summary>
        /// Resolution order: first the client logo file from settings, when the brand uses
        /// procedure logos and that file exists; then the brand's own logo; then the embedded
        /// logo.png resource.
        /// </summary>
        public ImageSource Logo
        {
            get
            {
                SettingsReader reader = new SettingsReader(Settings.Instance);

                if (App.Brand.UseProcedureLogo)
                {
                    string logo = reader.ClientLogo;

                    if (DependencyService.Get<IFileSystem>().FileExists(logo))
                    {
                        return new FileImageSource { File = logo };
                    }
                }

                var brandedLogo = App.Brand.GetLogo();

                if(brandedLogo != null)
                {
                    return brandedLogo;
                }

                return ImageSource.FromResource("Shared.Resources.Images.logo.png", (System.Reflection.Assembly)null);
            }
        }

        /// <summary>
        /// Fallback chain: the brand's client name, then the settings client name (read only when
        /// Settings.Instance exists), then the "clientName" resource. An empty string counts as
        /// missing at each step.
        /// </summary>
        public string ClientName
        {
            get
            {
                var returnValue = App.Brand.ClientName;

                if (!string.IsNullOrEmpty(returnValue))
                {
                    return returnValue;
                }

                if (Settings.Instance != null)
                {
                    SettingsReader reader = new SettingsReader(Settings.Instance);
                    returnValue = reader.ClientName;
                }

                if (!string.IsNullOrEmpty(returnValue))
                {
                    return returnValue;
                }

                return Resources.ResourceContainer.Get<string>("clientName");
            }
        }

        public string CustomSplashText
        {
            get { return App.Brand.CustomSplashText; }
        }

        /// <summary>
        /// init is async void, so the constructor returns at once; exceptions raised inside init
        /// are handled by init's own try block.
        /// </summary>
        public SplashViewModel(INavigation navigation) : base(navigation)
        {
            this.navigation = navigation;
            this.init();
        }

        private async void init()
        {
            // Awaiting the delay yields, so the constructor returns before any startup work runs;
            // the trace is cleared before the try, so the first entry added inside it is always
            // "starting".
            await Task.Delay(10);
            startupTrace.Clear();

            try
            {
                startupTrace.Add("starting");

                var updateMapper = new SettingsUpdateMapper();

                startupTrace.Add("checking new settings");
                // Both the settings update and the database update run only when NewSettingsExist
                // is false; when it is true, this launch skips both.
                if (!updateMapper.NewSettingsExist)
                {
                    if (updateMapper.Required)
                    {
                        startupTrace.Add("updating new settings");
                        updateMapper.Update();
                    }

                    // The database update runs after any settings update, and only inside the same
                    // branch.
                    var dbMapper = new DatabaseUpdateMapper();

                    if (dbMapper.Required)
                    {
                        startupTrace.Add("updating database");
                        await dbMapper.Update();
                    }
                }

                //Ensure background tasks are cleared
                //These tasks are static and are run outside the navigation cycle.
                //Ensuring they are stopped and cleared ensures there is no resource
                //usage and there is no lag between app launch and splash init
                startupTrace.Add("stopping background task handler");
                if (BackgroundTaskHandler.IsRunning)
                {
                    await BackgroundTaskHandler.Stop(10000);
                }

                // Queued tasks are cleared after the handler stops, so the queue rebuilt by
                // initBackgroundTasks starts empty.
                startupTrace.Add("clearing background task handler");
                if (BackgroundTaskHandler.TasksInQueue)
                {
                    BackgroundTaskHandler.Clear();
                }

                startupTrace.Add("initializing resource container");
                // The container must be bound to the application's resource dictionary before
                // initResources reads and sets keys in it; initResources binds it again itself
                // when settings exist.
                Resources.ResourceContainer.Init(Application.Current.Resources);

                startupTrace.Add("initializing resources");
                this.initResources();
                
                await Task.Delay(1000);
                startupTrace.Add("initializing background task handler");
                // The factory gets the settings before any record is enqueued and before the
                // handler starts.
                BackgroundTaskFactory.Initialize(this.settings);

                startupTrace.Add("initializing background tasks");
                this.initBackgroundTasks();

                startupTrace.Add("starting background tasks");
                BackgroundTaskHandler.Start();

                await Task.Delay(2000);

                // Only activated devices continue to a home screen; every other device falls
                // through to the permission and supplier-activation steps below.
                if (settings.Activated)
                {
                    startupTrace.Add("loading settings reader");
                    var reader = new SettingsReader(this.settings);

                    //******************************
                    //* Send Custom Properties to AppCenter
                    //******************************
                    try
                    {
                        startupTrace.Add("constructing custom app center properties");
                        // User property keys are matched case-insensitively through ToLower, and a
                        // missing key yields null through ?.Value; any failure while building or
                        // sending these properties is swallowed, so it never reaches the safe-mode
                        // handler.
                        CustomProperties customProperties = new CustomProperties();
                        customProperties.Set("Client", reader.ClientName);
                        customProperties.Set("Supplier Code", settings.User.SupplierCode);
                        customProperties.Set("User Id", settings.User.Properties.FirstOrDefault(x => x.Key.ToLower() == "userid")?.Value);
                        customProperties.Set("User Type", settings.User.Properties.FirstOrDefault(x => x.Key.ToLower() == "usertype")?.Value);
                        customProperties.Set("PIN", settings.User.Properties.FirstOrDefault(x => x.Key.ToLower() == "pin")?.Value);
                        customProperties.Set("Device Id", settings.User.DeviceId);
                        customProperties.Set("Install Id", settings.User.InstallId);

                        startupTrace.Add("submitting custom app center properties");
                        AppCenter.SetCustomProperties(customProperties);
                    }
                    catch 
                    {

                    }

                    // OfflineOnly forces IsOffline to true; any other mode leaves IsOffline as it
                    // already was.
                    if (reader.OfflineMode == SettingsReader.OfflineModeType.OfflineOnly)
                    {
                        settings.IsOffline = true;
                    }

                    // A device the server disabled stays disabled across restarts; its screen
                    // restarts the app once the server enables it again.
                    var disableHelper = new DisableHelper();
                    // Returning here also skips ConnectionV2 initialization and the home page; the
                    // disabled screen becomes the only thing shown.
                    if (disableHelper.IsDisabled)
                    {
                        disableHelper.ShowDisabledScreen();
                        return;
                    }

                    //******************************
                    //* Create Object to Handle Changes in Connectivity
                    //******************************
                    startupTrace.Add("launching home screen");
                    // Connectivity tracking is set up before either home page is created.
                    ConnectionV2.Initialize(this.settings);

                    //Set Home Screen
                    if (reader.HomeScreen == "dashboard")
                    {
                        // Only the exact value "dashboard" selects this page; any other value,
                        // including null, falls through to HeaderView.
                        Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new DashboardView());
                        return;
                    }

                    Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new HeaderView());
                    return;
                }

                // Permission prompts are awaited, so the supplier activation page appears only
                // after the user has answered them.
                startupTrace.Add("checking permissions");
                var handler = new PermissionHandler();
                await handler.CheckAndPrompt();

                startupTrace.Add("loading supplier screen");
                Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new ActivateSupplierView());
            }
            catch (Exception ex)
            {
                // The trace list itself is passed on, so the safe-mode page shows every step
                // reached plus the exception message.
                this.showSafeModeScreen(ex.Message, startupTrace);
            }
        }

        /// <summary>
        /// Copies offlinelog.txt to a name made of the UserId property, a timestamp and the
        /// original name, uploads the copy, and then deletes both files. The UserId key is matched
        /// case-sensitively here; if it is missing, the name starts with "_". The format uses hh,
        /// the 12-hour hour, so 15:05:09 becomes 030509. Any exception is swallowed, and on failure
        /// both files stay on disk.
        /// </summary>
        private async Task uploadLogFiles()
        {
            try
            {
                var fileSystem = DependencyService.Get<IFileSystem>();
                string userId = this.settings.User.Properties.FirstOrDefault(x => x.Key == "UserId")?.Value;
                string localFile = fileSystem.Path + "/offlinelog.txt";
                string namedFile = fileSystem.Path + "/" + userId + "_" + System.DateTime.Now.ToString("yyyyMMddhhmmss") + "_offlinelog.txt";

                if (fileSystem.FileExists(localFile))
                {
                    fileSystem.Copy(localFile, namedFile);

                    var reader = new SettingsReader(this.settings);
                    string url = "ftp://logs.example/" + reader.ClientName.Replace(" ", "_");
                    string user = "<ftp-user>";
                    string pass = "<ftp-password>";

                    await Task.Delay(250);
                    DependencyService.Get<IFtpWebRequest>().Upload(url, namedFile, user, pass, "");

                    //At this point, if there is no exception, we assume the log file was
                    //uploaded successfully and we can clear it

                    //delete the local file
                    fileSystem.Delete(localFile);
                    fileSystem.Delete(namedFile);
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                //Testing breakpoint, ignore all errors as they are just ignored
            }
        }

        /// <summary>
        /// Joins the trace lines and then the message, one per line, waits two seconds, and
        /// replaces the main page with PageSafeView, passing the last trace entry separately.
        /// </summary>
        private async void showSafeModeScreen(string message, List<string> trace)
        {
            StringBuilder builder = new StringBuilder();
            foreach (var line in trace)
            {
                builder.AppendLine(line);
            }

            builder.AppendLine(message);
            await Task.Delay(2000);
            Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new PageSafeView(true, builder.ToString(), trace.Last()));
        }

        /// <summary>
        /// The brand flags are read first and the brand's resources applied; settings values then
        /// override individual keys. With null settings, only the brand resources remain. A key is
        /// overridden only when its settings value is non-null, otherwise the existing resource
        /// stays.
        /// </summary>
        private void initResources()
        {
            var appColors = App.Brand.UseProcedureBackgroundColors;
            var appLogos = App.Brand.UseProcedureLogo;

            //Support for App Colors
            App.Brand.ApplyResources();

            if (this.settings == null)
            {
                return;
            }

            var reader = new SettingsReader(this.settings);

            Resources.ResourceContainer.Init(Application.Current.Resources);
            Resources.ResourceContainer.Set("clientName", reader.ClientName);

            // The client logo key is set only when the brand uses procedure logos and the file
            // named in settings exists.
            if (appLogos)
            {
                if (this.fileSystem.FileExists(reader.ClientLogo))
                {
                    Resources.ResourceContainer.Set("clientLogo", reader.ClientLogo);
                }
            }

            // The two background colors honor the brand's color flag; every key set after this
            // block does not depend on it.
            if (appColors)
            {
                if (reader.BackcolorDark != null)
                {
                    Resources.ResourceContainer.Set("colorBackgroundDark", reader.BackcolorDark);
                }

                if (reader.BackcolorLight != null)
                {
                    Resources.ResourceContainer.Set("colorBackgroundLight", reader.BackcolorLight);
                }
            }

            if (reader.InputSelectedBackground != null)
            {
                Resources.ResourceContainer.Set("colorInputSelectedBackground", reader.InputSelectedBackground);
            }

            if (reader.FontcolorDark != null)
            {
                Resources.ResourceContainer.Set("fontDark", reader.FontcolorDark);
            }

            if (reader.FontcolorLight != null)
            {
                Resources.ResourceContainer.Set("fontLight", reader.FontcolorLight);
            }

            if (reader.UOM1Color != null)
            {
                Resources.ResourceContainer.Set("colorUom1", reader.UOM1Color);
            }

            if (reader.UOM2Color != null)
            {
                Resources.ResourceContainer.Set("colorUom2", reader.UOM2Color);
            }

            if (reader.UOM3Color != null)
            {
                Resources.ResourceContainer.Set("colorUom3", reader.UOM3Color);
            }

            if (reader.ComponentBackcolor != null)
            {
                Resources.ResourceContainer.Set("componentBackcolor", reader.ComponentBackcolor);
            }

            if (reader.ComponentForecolor != null)
            {
                Resources.ResourceContainer.Set("componentForecolor", reader.ComponentForecolor);
            }
            if (reader.ComponentText != null)
            {
                Resources.ResourceContainer.Set("componentText", reader.ComponentText);
            }
            if (reader.PrebookBackcolor != null)
            {
                Resources.ResourceContainer.Set("prebookBackcolor", reader.PrebookBackcolor);
            }
            if (reader.PrebookForecolor != null)
            {
                Resources.ResourceContainer.Set("prebookForecolor", reader.PrebookForecolor);
            }
            if (reader.PrebookText != null)
            {
                Resources.ResourceContainer.Set("prebookText", reader.PrebookText);
            }
            if (reader.HistoryBackcolor != null)
            {
                Resources.ResourceContainer.Set("historyBackcolor", reader.HistoryBackcolor);
            }
            if (reader.HistoryForecolor != null)
            {
                Resources.ResourceContainer.Set("historyForecolor", reader.HistoryForecolor);
            }

            if (reader.HistoryText != null)
            {
                Resources.ResourceContainer.Set("historyText", reader.HistoryText);
            }

        }

        /// <summary>
        /// Rebuilds the background sync queue from the local database. A header that is deleted and
        /// already synced is purged together with its children. Any other header is enqueued if it
        /// still needs syncing, followed by its pending children. Favorites are only enqueued,
        /// never purged. A trace label is added per record, so on failure the trace shows how far
        /// the loop got.
        /// </summary>
        private void initBackgroundTasks()
        {
            startupTrace.Add("creating repositories");
            var repoOrders = new Repository<Shared.Ordering.Headers.Order>();
            var repoOrderItems = new Repository<Shared.Ordering.Elements.Item>();


            startupTrace.Add("getting all orders");
            var orders = repoOrders.Get();

            startupTrace.Add("checking orders");
            foreach (var order in orders)
            {
                startupTrace.Add("checking if deleted");
                // Headers that are deleted but still need syncing are kept and enqueued like any
                // other pending record.
                if (order.Deleted == true && order.RequiresSync == false)
                {
                    repoOrders.Delete(order);
                    // Children are removed by ParentID, so a purged order leaves no orphaned items
                    // behind.
                    repoOrderItems.Delete(x => x.ParentID == order.ID);
                    continue;
                }

                startupTrace.Add("checking for sync");
                if (order.RequiresSync)
                {
                    // The order is enqueued before its items, so within this pass its items always
                    // follow it in the queue.
                    BackgroundTaskHandler.Enqueue(order);
                }

                startupTrace.Add("getting order items");
                var items = repoOrderItems.Get(x => x.ParentID == order.ID);
                startupTrace.Add("looping on items");
                // The reverse loop only changes enqueue order: items go into the queue from the
                // last retrieved to the first.
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    var item = items[i];
                    // The back-reference is set before the item is enqueued, so queued items carry
                    // their loaded parent order.
                    item.Order = order;
                    startupTrace.Add("checking item delete");
                    if (item.Deleted == true && item.RequiresSync == false)
                    {
                        repoOrderItems.Delete(item);
                    }
                    else
                    {
                        startupTrace.Add("checking item sync");
                        if (item.RequiresSync)
                        {
                            BackgroundTaskHandler.Enqueue(item);
                        }
                    }
                }
            }

            startupTrace.Add("creating ar repos");
            var repoArs = new Repository<Shared.Ordering.Headers.AR>();
            var repoArItems = new Repository<Shared.Ordering.Elements.Payment>();

            startupTrace.Add("getting all ar");
            var ars = repoArs.Get();
            foreach (var ar in ars)
            {
                startupTrace.Add("checking ar deleted");
                if (ar.Deleted == true && ar.RequiresSync == false)
                {
                    repoArs.Delete(ar);
                    // Payments are removed by ParentID, so a purged AR leaves no orphaned payments
                    // behind.
                    repoArItems.Delete(x => x.ParentID == ar.ID);
                    continue;
                }

                startupTrace.Add("checking ar sync");
                if (ar.RequiresSync)
                {
                    BackgroundTaskHandler.Enqueue(ar);
                }

                startupTrace.Add("getting ar payments");
                var payments = repoArItems.Get(x => x.ParentID == ar.ID);
                // As with items, payments are enqueued in reverse of their retrieval order, each
                // after its AR.
                for (int i = payments.Count - 1; i >= 0; i--)
                {
                    var payment = payments[i];
                    payment.AR = ar;
                    startupTrace.Add("checking ar delete");
                    if (payment.Deleted == true && payment.RequiresSync == false)
                    {
                        repoArItems.Delete(payment);
                    }
                    else
                    {
                        startupTrace.Add("checking ar sync");
                        if (payment.RequiresSync)
                        {
                            BackgroundTaskHandler.Enqueue(payment);
                        }
                    }
                }
            }

            startupTrace.Add("creating favorite repos");
            var repoFavorites = new Repository<Shared.Ordering.Favorites.Favorite>();

            startupTrace.Add("getting favorites");
            List<Shared.Ordering.Favorites.Favorite> favorites = repoFavorites.Get();
            startupTrace.Add("looping on favorites");
            foreach (var favorite in favorites)
            {
                startupTrace.Add("checking favorite sync");
                if (favorite.RequiresSync)
                {
                    BackgroundTaskHandler.Enqueue(favorite);
                }
            }
        }
    }
}
