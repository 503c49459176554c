using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

using Shared.Converters;
using Shared.Creators.Headers;
using Shared.Customization;
using Shared.Delegates;
using Shared.Helpers.Offline;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Enums;
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Base;
using Shared.Ordering.Helpers;
using Shared.Setup;
using Shared.Views.Creation;
using Shared.Views.Dashboards;
using Shared.Views.Offline;
using Shared.ViewPopups.Offline;
using Shared.WebApi;
using Shared.WebApi.Objects;

using AirServices.DTO.Base;
using AirServices.DTO.Responses;
using Shared.Connectivity;
using Shared.Ordering.Headers.Architects;
using Shared.General;

namespace Shared.Ordering.Creators
{
    #region HeaderCreator
    
    /// <summary>
    /// This is much the same as the original HeaderCreator from ODM except that this one was built to update properly
    /// for the Dashboards.
    /// </summary>
    public class HeaderCreator
    {
        #region Delegates

        /// <summary>
        /// OnHeaderCreated is passed to every pushed view and sub-creator. OnHeaderProblem is not
        /// set by the constructor; if it is left null, creation continues even when no parameters
        /// come back.
        /// </summary>
        public Delegates.Delegates.OnHeaderCreatedDelegate OnHeaderCreated;
        public Delegates.Delegates.OnHeaderProblemDelegate OnHeaderProblem;

        #endregion
        #region Fields (Private)

        INavigation navigation;
        Settings settings;
        SettingsReader settingsReader;

        HeaderArchitect architect;

        /// <summary>
        /// Offline data is assessed only on the first call to Next. Every later re-entry skips it.
        /// </summary>
        bool isFirstIteration = true;

        #endregion

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="navigation">The Xamarin.Forms navigation instance.</param>
        /// <param name="settings">The Shared.Setup.Settings object.</param>
        /// <param name="onHeaderCreated">The delegate (function/method) to call when the Order has been created.</param>
        public HeaderCreator(INavigation navigation, 
                             Settings settings, 
                             HeaderArchitect architect, 
                             Delegates.Delegates.OnHeaderCreatedDelegate onHeaderCreated)
        {
            this.OnHeaderCreated = onHeaderCreated;
            this.architect = architect;
            this.navigation = navigation;
            this.settings = settings;
            settingsReader = new SettingsReader(settings);

        }

        /// <summary>
        /// The entry point to begin the creation process.  This will be the first method called to start the process
        /// or may be called by other methods in the Header Creation proccess in order create the header.
        /// </summary>
        public async void Next()
        {
            // check the connection
            if (await ConnectionV2.AssessAndAlert(true, true, true) == false)
            {
                // no connection, cannot proceed
                return;
            }

            // The connection check above runs on every call, before the offline assessment.
            if (isFirstIteration)
            {
                await assessOfflineData();
            }
            isFirstIteration = false;

            #region NEW IMPLEMENTATION
            // Each call runs only the first unfinished step, in the fixed order group, customer,
            // type, order select, parameters. Later steps read the Customers and Types filled in
            // by earlier ones. A step either marks itself complete and calls Next again, or pushes
            // a view that receives the architect. Once all flags are set, Next does nothing.
            if (architect.GroupPromptCompleted == false)
            {
                nextGroup(architect);
            }
            else if (architect.CustomerPromptCompleted == false)
            {
                nextCustomer(architect);
            }
            else if (architect.TypePromptCompleted == false)
            {
                nextType(architect);
            }
            else if (architect.OrderSelectCompleted == false)
            {
                selectOrder(architect);
            }
            else if (architect.ParametersCompleted == false)
            {
                getParams(architect);
            }
            #endregion
        }

        private async Task assessOfflineData()
        {
            // This runs only when offline or when auto-pull online is enabled.
            if (settings.IsOffline || settingsReader.OfflineAutoPullOnline)
            {
                await LoadingPage.Show("Checking local data...");
                OfflineHelper offline = new OfflineHelper(navigation, settings);
                bool hasNewData = await offline.IsDataNew();
                if ((settingsReader.OfflineAutoPull || settingsReader.OfflineAutoPrompt) && hasNewData)
                {
                    bool proceedWithOfflineDownload = true;
                    // The question is asked only when earlier data exists. With no previous data
                    // the download starts without asking.
                    if (settingsReader.OfflineAutoPrompt && settings.Offline.PreviousDataDateTime != null)
                    {
                        if (!await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Data Update Needed",
                                "Your offline data is old and requires updating." + "\r\n\r\n" + "Would you " +
                                "like to do this now?", "Yes", "No"))
                        {
                            proceedWithOfflineDownload = false;
                        }
                    }

                    if (proceedWithOfflineDownload)
                    {
                        // The loading overlay is hidden before the popup opens. The second Hide
                        // covers the path where nothing is downloaded.
                        await LoadingPage.Hide();
                        await OfflineDownloadPopup.Show(new OfflineDownloadPopup.OfflineDownloadParameters(settings.User, 1, false, null, false));
                    }
                }
                await LoadingPage.Hide();

                // This is checked after any download, so a successful first download avoids the
                // alert. The alert does not stop header creation.
                if (settings.Offline.PreviousDataDateTime == null)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("No Offline Data",
                            "Sorry, but you don't have any offline data. You may have to go find an " +
                            "internet connection before trying again.", "Okay");
                }
            }
        }

        private async void nextGroup(HeaderArchitect architect)
        {
            // This hides the prompt all together if it's not desired anyway, as well as
            //  suppresses it if used in dashboards where the state of the groups setting cannot be controlled
            //  separately from other uses of the setting. We do still have a column for hiding the prompt in
            //  the dashboards, but when developing out prior to release, I found this is the best way to handle
            //  the situation for now.
            if (settingsReader.HasGroupPrompt == false 
                && settingsReader.HomeScreen != "dashboard--") // un-needed, but to prove this feature ...
            {
                // The step is marked complete before calling Next so that this branch is not
                // entered again.
                architect.GroupPromptCompleted = true;
                Next(); // start the process over again
                return;
            }
            

            await LoadingPage.Show("retrieving groups...");
            WebApiCustomer webapi = new WebApiCustomer(settings);
            GroupResponseRev response = await webapi.Groups(settings.User, new List<Group>());
            await LoadingPage.Hide();

            // An empty group list skips the prompt rather than failing; an empty customer list
            // fails instead.
            if (response.Groups.Count == 0)
            {
                // no groups returned
                architect.GroupPromptCompleted = true;
                Next(); // start the process over again
                return;
            }

            // The group step continues in the view, which receives the architect and
            // OnHeaderCreated.
            GroupSelectView view = new GroupSelectView(architect, response.GroupSet.Description, response.Groups, OnHeaderCreated);
            await navigation.PushAsync(view, false);
        }

        private async void nextCustomer(HeaderArchitect architect)
        {
            await LoadingPage.Show("retrieving customers...");
            WebApiCustomer webapi = new WebApiCustomer(settings);
            // Customers are filtered by the groups chosen in the previous step.
            CustomerResponseRev response = await webapi.Customers(settings.User, architect.Groups);
            await LoadingPage.Hide();

            if (response.Customers.Count == 0)
            {
                // no customers returned
                await handleCreationError("Sorry!  We were unable to retrieve customer information.");
                return;
            }
            else if (response.Customers.Count == 1 && response.CustomerSet.AlwaysShowList == false)
            {
                // set the order type back to empty because the next method will look for a known type.
                architect.Types.Clear();
                architect.TypePromptCompleted = false;

                architect.CustomerPromptCompleted = true;
                // The list is replaced with just this customer, so LastOrDefault in nextType picks
                // it.
                architect.Customers.Clear();
                architect.Customers.Add(response.Customers[0]);

                Next(); // start the process over again
                return;
            }

            // A customizer page takes precedence. A null page falls back to the standard list.
            if (App.Customizer != null)
            {
                // we have to see if this has been overridden by our customizer.
                Page page = App.Customizer.GetCustomCustomerList(navigation, architect, response.CustomerSet, response.Customers, OnHeaderCreated);
                if(page != null)
                {
                    await navigation.PushAsync(page, false);
                    return;
                }
            }

            CustomerSelectView view = new CustomerSelectView(architect, response.CustomerSet, response.Customers, OnHeaderCreated);
            await navigation.PushAsync(view, false);
        }
        private async void nextType(HeaderArchitect architect)
        {
            // Order select is reset so any change of type revisits it.
            architect.OrderSelectCompleted = false;
            OrderTypeHelper helper = new OrderTypeHelper(architect.Customers.LastOrDefault(), architect.Types.LastOrDefault(), settings);

            await LoadingPage.Show("retrieving types...");
            WebApiOrder webApiOrder = new WebApiOrder(settings);
            OrderTypeResponseRev response = await webApiOrder.Types(settings.User, architect.Customers, architect.Types);
            await LoadingPage.Hide();

            // With no prompt and types already chosen, the step completes on those types. With
            // none chosen it is an error.
            if (response.OrderPrompt == null)
            {
                // no order prompt returned
                if (architect.Types.Count == 0)
                {
                    await handleCreationError("Sorry!  We were unable to retrieve order information.");
                    return;
                }
                else
                {
                    // Assuming at this point that this is a company skipping the order prompt and that the
                    // previousl assessed type set should be used.
                    architect.TypePromptCompleted = true;
                    Next(); // start the process over again
                    return;
                }
            }
            else if (response.OrderPrompt.Items.Count == 1 && response.OrderPrompt.AlwaysShow == false)
            {
                TypePrompt prompt = response.OrderPrompt;
                TypePromptItem type = response.OrderPrompt.Items[0];
                // Removing by prompt key keeps one type per key. Appending makes the new type the
                // last one, which later steps read.
                architect.Types.RemoveAll(x => x.Key == prompt.Key);
                architect.Types.Add(new Auxiliary.Type(prompt.Key, type.Abbrev, type.Description, type.AllowOnlyOne, type));

                // An item with children leaves the step open, so Next runs nextType again for the
                // child level with the accumulated Types.
                if (type.HasChildren == false)
                {
                    architect.TypePromptCompleted = true;
                }

                // go again, we don't know if we're done
                architect.ParametersCompleted = false;

                // This is rebuilt after the type is added so it sees the new last type; parameters
                // were reset above for the new type set. When UseExisting is true, the helper
                // navigates and creation stops here without calling Next.
                helper = new OrderTypeHelper(architect.Customers.LastOrDefault(), architect.Types.LastOrDefault(), settings);
                helper.ShowAlertBeforeNavigating = false;
                if (helper.UseExisting())
                {
                    helper.Navigate(navigation);
                    return;
                }
                else
                {
                    Next(); // start the process over again
                    return;
                }

            }

            // (11/2021) I have a dashboard view set up for the types to be displayed but I need to know what the "page control"
            // side of the implementation holds for the set of preferred home screens (and how it is set up in the database), so
            // I can use that value as I want here.
            if(settingsReader.HomeScreen == "dashboard")
            {
                TypeDashboardView view = new TypeDashboardView(architect, response.OrderPrompt, OnHeaderCreated);
                await navigation.PushAsync(view, false);
                return;
            }

            TypeSelectView list = new TypeSelectView(architect, response.OrderPrompt, OnHeaderCreated);
            await navigation.PushAsync(list, false);
        }

        private async void selectOrder(HeaderArchitect architect)
        {
            // Order selection happens only on the dashboard home screen. Otherwise it is marked
            // done.
            if (settingsReader.HomeScreen != "dashboard")
            {
                architect.OrderSelectCompleted = true;
                Next();
                return;
            }

            // A type that allows only one order skips the dashboard.
            if (architect.Types.Last().OnlyOne)
            {
                architect.OrderSelectCompleted = true;
                Next();
                return;
            }

            // we have more than one type and we are using the dahsboards. Launch the dashboards
            // and in here.
            ActiveDashboardView view = new ActiveDashboardView(architect, onHeaderSelected);
            await navigation.PushAsync(view, false);
        }

        private void onHeaderSelected(HeaderArchitect currentArchitect, Header selected, bool startNew)
        {
        }

        private async void getParams(HeaderArchitect architect)
        {
            await LoadingPage.Show("retrieving parameters...");
            WebApiOrder webApiOrder = new WebApiOrder(settings);
            OrderParameterResponseRev response = await webApiOrder.Parameters(settings.User, architect.Customers, architect.Types);

            // Everything from the response is copied onto the architect before the empty check, so
            // it is kept even on the problem path.
            architect.Parameters = response.Parameters;
            architect.Totals = response.Totals;
            architect.Startups = response.Startups;
            architect.Shortcuts = response.Shortcuts;
            architect.DashboardItems = response.DashboardItems;

            ParameterReader reader = new ParameterReader(architect.Parameters);
            architect.Temporary = reader.IsTemporaryOrder;
            await LoadingPage.Hide();

            // Without a problem handler, empty parameters still go on to a creator.
            if (response.Parameters.Count == 0 && OnHeaderProblem != null)
            {
                OnHeaderProblem?.Invoke();
                return;
            }

            // A customizer's creator takes precedence over the AR, survey and order creators. The
            // lambda reads OnHeaderCreated when the callback fires, not when it is wired up.
            if (App.Customizer != null)
            {
                // we can now step-over this over-ride what we are using in this area of header creation to that
                // provided by the customizer, if they've done that.
                // if this call is null then use the default header behavior otherwise provide the change-over.
                ICustomCreator customCreator = App.Customizer?.GetCreator(navigation, settings, new Order(settings.User, architect));
                if (customCreator != null)
                {
                    customCreator.HeaderCreated = (obj) => { OnHeaderCreated?.Invoke(obj); };
                    customCreator.Next();
                    return;
                }
                
            }

            ParameterReader paramReader = new ParameterReader(architect.Parameters);

            // The header kind read from the parameters picks the creator. AR and survey are
            // checked before the default order creator.
            if (paramReader.TypeOfHeader == TypeOfHeader.AR)
            {
                ARCreator creator = new ARCreator(navigation, settings, new AR(settings.User, architect));
                creator.HeaderCreated = (obj) => { OnHeaderCreated?.Invoke(obj); };
                creator.Next();
                return;
            }

            if(paramReader.TypeOfHeader == TypeOfHeader.Survey)
            {
                SurveyCreator creator = new SurveyCreator(navigation, settings, new Order(settings.User, architect));
                creator.HeaderCreated = (obj) => { OnHeaderCreated?.Invoke(obj); };
                creator.Next();
                return;
            }

            OrderCreator orderCreator = new OrderCreator(navigation, settings, new Order(settings.User, architect));
            orderCreator.HeaderCreated = (obj) => { OnHeaderCreated?.Invoke(obj); };
            orderCreator.Next();
            return;
        }

        private async System.Threading.Tasks.Task handleCreationError(string message)
        {
            // Offline users choose between offline setup and user setup; online users are always
            // sent to user setup. DisplayAlert returns true for the first button, "Offline Setup".
            if (settings.IsOffline)
            {
                string temp = "You can return to offline setup, or return to your user setup.";
                if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("A Problem Has Occurred", message + "\r\n\r\n" + temp, "Offline Setup", "User Setup"))
                {
                    OfflineViewV2 offlineSetup = new OfflineViewV2();
                    navigation.PushAsync(offlineSetup, false);
                }
                else
                {
                    Views.Activation.ActivateSettingsView settingsView = new Views.Activation.ActivateSettingsView();
                    navigation.PushAsync(settingsView, false);
                }
            }
            else
            {
                string temp = "Please return to your User Setup to ensure you entered the proper User ID.";
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("A Problem Has Occurred", message + "\r\n\r\n" + temp, "User Setup");
                Views.Activation.ActivateSettingsView settingsView = new Views.Activation.ActivateSettingsView();
                navigation.PushAsync(settingsView, false);
            }
        }
    }
    
    #endregion
}
