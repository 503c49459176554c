/*
 * Drives the home screen that lists saved order and AR headers and starts new ones. Each time the
 * view appears, ViewAppearing reloads HeaderContainer, drops deleted headers and some sent ones,
 * wraps each in a cell model wired to HeaderTappedCommand and a delete callback, and replaces
 * Headers. Tapping a cell routes it to a custom, AR, check-in, survey or order starter. The
 * slide-out menu is rebuilt on every read and offers history, a new order and update checks. The
 * settingsReader built in the constructor is shared by the menu, the update throttle and the
 * offline timing check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Shared.Commands;
using Shared.Controls.Panels;
using Shared.Customization;
using Shared.Data.Repositories;
using Shared.Delegates;
using Shared.Helpers.Offline;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Containers;
using Shared.Ordering.Creators;
using Shared.Ordering.Elements;
using Shared.Ordering.Enums;
using Shared.Ordering.Helpers;
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Base;
using Shared.Ordering.Headers.Architects;
using Shared.Ordering.Starters;
using Shared.Extensions;
using Shared.Setup;
using Shared.ViewCellModels.Headers;
using Shared.ViewModels.Base;
using Shared.Views.Sending;
using Shared.Views.Instructions;
using Xamarin.Forms;

namespace Shared.ViewModels.Headers
{
    public class HeaderViewModel : BaseViewModel
    {
        #region attributes

        /// <summary>
        /// Built once from the base settings in the constructor; the menu, update throttle and
        /// offline check all read it, so it must exist before those run.
        /// </summary>
        private SettingsReader settingsReader;

        /// <summary>
        /// Starts at DateTime.MinValue, so the first call to autoCheckForUpdates passes its 24-hour
        /// gate.
        /// </summary>
        private DateTime lastVersionAlert;

        private DateTime lastConnectivityCheck;

        #endregion

        #region Properties

        /// <summary>
        /// ViewAppearing replaces this collection wholesale rather than clearing it, so the view
        /// relies on a property-changed notification to pick up the new one.
        /// </summary>
        public ObservableCollection<HeaderViewCellModel> Headers { get; set; } = new ObservableCollection<HeaderViewCellModel>();

        /// <summary>
        /// This flag and NoHeadersExist are opposites that OnHeaderDeleted re-raises by hand, since
        /// removing a cell doesn't notify them.
        /// </summary>
        public bool HeadersExist
        {
            get
            {
                return Headers.Count() > 0;
            }
        }

        public bool NoHeadersExist
        {
            get
            {
                return Headers.Count() <= 0;
            }
        }

        /// <summary>
        /// Empty when the brand turns tap-to-start text off; otherwise the brand's own text,
        /// falling back to the fixed default when that is null or empty.
        /// </summary>
        public string TapHereText
        {
            get
            {
                if (!App.Brand.HasTapToStartText)
                {
                    return "";
                }

                string text = "TAP HERE TO START";
                if (!string.IsNullOrEmpty(App.Brand.TapHereToStartText))
                {
                    text = App.Brand.TapHereToStartText;
                }

                return text;
            }
        }

        /// <summary>
        /// Tries four sources in order: the brand's tap-to-start logo; the client logo file from
        /// settings, when the brand uses the procedure logo and the file exists; the brand logo;
        /// then the embedded logo.png resource. A value is returned even with no branding.
        /// </summary>
        public ImageSource TapHereImage
        {
            get
            {
                var imageSource = App.Brand.GetTapToStartLogo();
                if (imageSource != null)
                {
                    return imageSource;
                }

                if (App.Brand.UseProcedureLogo)
                {
                    var settingsReader = new SettingsReader(settings);
                    var logoLocation = settingsReader.ClientLogo;
                    var file = DependencyService.Get<Shared.ServiceInterfaces.IFileSystem>();
                    var fileExists = file.FileExists(logoLocation);
                    if (fileExists)
                    {
                        var fileImageSource = new FileImageSource();
                        fileImageSource.File = logoLocation;
                        return fileImageSource;
                    }
                }

                imageSource = App.Brand.GetLogo();
                if (imageSource != null)
                {
                    return imageSource;
                }

                return ImageSource.FromResource("Shared.Resources.Images.logo.png");
            }
        }

        /// <summary>
        /// Zero whenever TapHereText is empty, as when the brand disables tap-to-start text, and 60
        /// otherwise.
        /// </summary>
        public double TapHereTextSize
        {
            get
            {
                if (string.IsNullOrEmpty(this.TapHereText))
                {
                    return 0;
                }

                return 60;
            }
        }

        /// <summary>
        /// A new collection is built on each read, so settings changes show the next time the menu
        /// is bound. Offline entries come first, history appears only when enabled, and the
        /// new-order entry uses the customizer's text if it has any.
        /// </summary>
        public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
        {
            get
            {
                var hamburgerMenuItems = new ObservableCollection<HamburgerMenuItem>();
                var offlineOptionHelper = new OfflineOptionHelper(settings);

                hamburgerMenuItems.AddRange(offlineOptionHelper.GetHamburgerMenuItems());
                
                if (settingsReader.EnableSlideoutHistory)
                {
                    hamburgerMenuItems.Add(new HamburgerMenuItem("VIEW HISTORY", "view history"));
                }

                if (App.Customizer != null && !string.IsNullOrEmpty(App.Customizer.StartNewOrderText))
                {
                    // The "new" key is the value SlideoutAction compares against to run
                    // NewCommand.
                    hamburgerMenuItems.Add(new HamburgerMenuItem(App.Customizer.StartNewOrderText, "new"));
                }
                else
                {
                    hamburgerMenuItems.Add(new HamburgerMenuItem("START A NEW ORDER", "new"));
                }

                // Blank entries sit between groups; the update entry and its blank are added only
                // when version checks are enabled.
                hamburgerMenuItems.Add(new HamburgerMenuItem("", ""));
                hamburgerMenuItems.Add(new HamburgerMenuItem("USER SETUP", ""));
                hamburgerMenuItems.Add(new HamburgerMenuItem("HELP", ""));
                hamburgerMenuItems.Add(new HamburgerMenuItem("REPORT A PROBLEM", ""));
                if (settingsReader.VersionCheckEnabled)
                {
                    hamburgerMenuItems.Add(new HamburgerMenuItem("", ""));
                    hamburgerMenuItems.Add(new HamburgerMenuItem("CHECK FOR UPDATE", ""));
                }

                return hamburgerMenuItems;
            }
        }

        public override string SecondaryHeaderDisplayString
        {
            get
            {
                return "HOME";
            }
        }

        public TapCommand NewCommand { get; set; }

        public TapCommand SendCommand { get; set; }

        public TapCommand HeaderTappedCommand { get; set; }

        #endregion

        #region constructors

        public HeaderViewModel(INavigation navigation)
            : base(navigation)
        {
            // Must come before anything reads HamburgerMenuItems or calls autoCheckForUpdates,
            // which use this field without a null check.
            settingsReader = new SettingsReader(settings);

            NewCommand = new TapCommand(newMethod, 1000);
            SendCommand = new TapCommand(sendMethod, sendCanExecute, 1000);
            HeaderTappedCommand = new TapCommand(headerTappedMethod, 1000);
        }

        #endregion

        #region methods

        #region overrides

        /// <summary>
        /// Runs on every appearance, not only the first, so headers saved or deleted on other
        /// screens show up when the user returns.
        /// </summary>
        public override void ViewAppearing(bool firstAppearance)
        {
            base.ViewAppearing(firstAppearance);

            HeaderContainer.Populate(this.settings);
            ObservableCollection<HeaderViewCellModel> headers = new ObservableCollection<HeaderViewCellModel>();

            foreach (Header header in HeaderContainer.All)
            {
                if (!header.Deleted)
                {
                    Shared.Ordering.Auxiliary.Type wantedType = header.Types.FirstOrDefault();
                    // For the Imperial application only, sent headers whose first type is MIL or
                    // SUR are left off the list; headers with no types are kept.
                    if (this.settings.User.Application == "Imperial" && wantedType != null && wantedType.Value == "MIL" && header.Sent)
                    {
                        continue;
                    }

                    if (this.settings.User.Application == "Imperial" && wantedType != null && wantedType.Value == "SUR" && header.Sent)
                    {
                        continue;
                    }

                    // An exact type match, so only AR itself becomes an ARViewCellModel; every
                    // other header type is wrapped as an order.
                    if (header.GetType() == typeof(AR))
                    {
                        ARViewCellModel model = new ARViewCellModel(header as AR);
                        model.ItemTappedCommand = this.HeaderTappedCommand;
                        // The callback ignores its argument and removes the loop's header, which
                        // foreach captures fresh for each iteration.
                        model.OnHeaderDeleted = (_header) => { OnHeaderDeleted(header); };
                        headers.Add(model);
                    }
                    else
                    {
                        OrderViewCellModel model = new OrderViewCellModel(header as Order);
                        model.ItemTappedCommand = this.HeaderTappedCommand;
                        model.OnHeaderDeleted = (_header) => { OnHeaderDeleted(header); };
                        headers.Add(model);
                    }
                }
            }

            this.Headers = headers;

            // Under INotifyPropertyChanged a null name stands for all properties, covering Headers
            // and both existence flags at once.
            NotifyPropertyChanged(null);
            autoCheckForUpdates();
        }

        /// <summary>
        /// Runs only when version checks are enabled and at least 24 hours have passed; a last
        /// alert 23 hours ago returns early. The timestamp is set before the check, so the next
        /// attempt waits a full day whatever the result.
        /// </summary>
        private void autoCheckForUpdates()
        {
            if (!settingsReader.VersionCheckEnabled)
            {
                return;
            }

            var timeSpan = DateTime.Now.Subtract(lastVersionAlert);
            if (timeSpan.TotalHours < 24)
            {
                return;
            }

            lastVersionAlert = DateTime.Now;
            CheckForApplicationUpdate(true);
        }

        /// <summary>
        /// Lower-cases the menu value so "new" matches in any case; every other value goes to the
        /// base handler.
        /// </summary>
        public async override Task SlideoutAction(object obj)
        {
            var submissionString = obj.ToString().ToLower();
            if (submissionString.ToLower() == "new")
            {
                NewCommand.Execute(null);
            }
            else
            {
                base.SlideoutAction(obj);
            }
        }

        #endregion

        /// <summary>
        /// Removes the header from both the shared container and the displayed list, then raises
        /// the two flags by hand so the empty-state view updates.
        /// </summary>
        private void OnHeaderDeleted(Header header)
        {
            HeaderContainer.Remove(header);
            this.Headers.RemoveAll((x) => x.Header == header);
            NotifyPropertyChanged("HeadersExist");
            NotifyPropertyChanged("NoHeadersExist");
        }

        /// <summary>
        /// Ignores null, and ignores any tap that closely follows a swipe on the same cell, so
        /// swiping doesn't also open the header.
        /// </summary>
        private async void headerTappedMethod(object obj)
        {
            if (obj == null)
            {
                return;
            }

            // A customizer's starter takes an order, so only an order cell goes to it; an AR cell
            // goes on to the ARStarter below.
            if (App.Customizer != null && obj is OrderViewCellModel)
            {
                var orderViewCellModel = obj as OrderViewCellModel;
                if (orderViewCellModel.SwipeRightCommand.HappenedRecently)
                {
                    return;
                }

                ICustomStarter customStarter = App.Customizer?.GetStarter(this.navigation, this.settings, orderViewCellModel.Order);
                // When the customizer has no starter for this order, control falls through to the
                // standard order routing below.
                if (customStarter != null)
                {
                    customStarter.Start(false);
                    return;
                }
            }

            if (obj.GetType() == typeof(ARViewCellModel))
            {
                ARViewCellModel arViewCellModel = obj as ARViewCellModel;
                if (arViewCellModel.SwipeRightCommand.HappenedRecently)
                {
                    return;
                }

                new ARStarter(navigation, settings, arViewCellModel.AR).Start();
            }
            else
            {
                OrderViewCellModel orderViewCellModel = obj as OrderViewCellModel;
                if (orderViewCellModel.SwipeRightCommand.HappenedRecently)
                {
                    return;
                }

                // The order's parameters choose the starter: check-in, survey, or the default
                // order flow for any other type.
                ParameterReader parameterReader = new ParameterReader(orderViewCellModel.Order.Parameters);
                if (parameterReader.TypeOfHeader == TypeOfHeader.CheckIn)
                {
                    new CheckInStarter(navigation, settings, orderViewCellModel.Order).Start(false);
                }
                else if (parameterReader.TypeOfHeader == TypeOfHeader.Survey)
                {
                    new SurveyStarter(navigation, settings, orderViewCellModel.Order).Start();
                }
                else
                {
                    new OrderStarter(navigation, settings, orderViewCellModel.Order).Start(false);
                }
            }
        }
        
        /// <summary>
        /// Starts a new header with a fresh architect; HeaderCreator.Next takes over navigation
        /// from here.
        /// </summary>
        private async void newMethod()
        {
            var headerArchitect = new HeaderArchitect();
            var headerCreator = new HeaderCreator(this.navigation, this.settings, headerArchitect, null);
            headerCreator.Next();
        }

        /// <summary>
        /// True when no offline data has been pulled yet, or when the minutes since the last pull
        /// reach the configured frequency; with a 30-minute frequency and a pull 25 minutes ago it
        /// gives false.
        /// </summary>
        private bool offlinePromptFrequencyHasElapsed()
        {
            if (!settings.Offline.PreviousDataDateTime.HasValue)
            {
                return true;
            }

            TimeSpan timeSpan = DateTime.Now.Subtract(settings.Offline.PreviousDataDateTime.Value);
            if (timeSpan.TotalMinutes >= settingsReader.OfflinePullFrequencyMinutes)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Enables Send while any displayed header is unsent; the displayed list already lacks
        /// deleted headers and the filtered Imperial ones.
        /// </summary>
        private bool sendCanExecute()
        {
            if (this.Headers.Any(x => x.Sent == false))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Takes unsent headers from HeaderContainer.All rather than the displayed list, and passes
        /// null where the popup passes its own order.
        /// </summary>
        private void sendMethod()
        {
            SelectView selectView = new SelectView(HeaderContainer.All.FindAll(x => x.Sent == false), null);
            navigation.PushAsync(selectView, false);
        }
        #endregion
    }
}
