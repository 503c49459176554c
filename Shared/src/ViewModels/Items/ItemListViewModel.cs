/*
 * Provides the view model for an order's item list. It turns item details returned by a search
 * service into cell models, adds any new items to the order, and keeps two lists: allItems holds
 * the full result set, and ListItems holds the subset currently shown. Typing filters allItems in
 * memory into a fresh ListItems. A camera scan is matched against ListItems and then focuses the
 * item, opens it, or raises its quantity. The filter popup re-queries the service and rebuilds
 * both lists. Tapping an item may first offer a substitute before opening a quantity or detail
 * page. Items that were on the order at construction are recorded in originalItems, and neither
 * "remove all" nor the back/done cleanup ever removes them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Shared.Audio;
using Shared.Controls.Panels;
using static Shared.Delegates.Delegates;
using Shared.Setup;
using Shared.Ordering.Headers;
using Shared.ViewCellModels.Items;
using Shared.Views.Dashboards;
using Shared.Views.Ordering;
using Xamarin.Forms;
using Shared.ViewModels.Base;
using Shared.Setup.Config;
using Shared.Ordering.Auxiliary;
using Shared.Helpers.Navigation;
using Shared.Commands;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.WebApi;
using Shared.Helpers.Search;
using AirServices.DTO.Responses;
using Shared.ViewCells.Items;
using Shared.Ordering.Documents;
using Shared.Views.Ordering.Details;
using Shared.ViewPopups.Filtering;
using Shared.Views.Options;
using Shared.WebApi.Objects;
using Shared.ViewCells.Items.Factories;
using Shared.ViewCellModels.Items.Factories;
using Shared.Helpers.Printing;
using Shared.ServiceInterfaces;
using Shared.Helpers.Items;
using Shared.ViewModels.Ordering.Submodels;
using Shared.Ordering.Elements.Handlers.Lookup;
using Syncfusion.ListView.XForms;
using Shared.Scanners;
using Shared.Data;

namespace Shared.ViewModels.Items
{
    /// <summary>
    /// Subclasses change the layout and the done behaviour through its virtual properties and
    /// methods. The list, search, scanner and filter logic stays here.
    /// </summary>
    public class ItemListViewModel : BaseViewModel
    {
        /// <summary>
        /// Raised at the end of BackMethod, after unsaved new items have been removed from the
        /// order.
        /// </summary>
        public OnBackDelegate OnBack;
        /// <summary>
        /// Raised with null after doneMethod has finished its navigation.
        /// </summary>
        public OnDoneDelegate OnDone;

        /// <summary>
        /// Raised with the matching cell when a scan finds it, when an item is shown by number, or
        /// when the carousel arrows move the focus.
        /// </summary>
        public OnItemFocusedDelegate OnItemFocused;

        /// <summary>
        /// Invoked only when CameraScanVisible actually changes value, and it receives the new
        /// value.
        /// </summary>
        public OnCameraVisibilityDelegate CameraVisisbilityApplied;

        /// <summary>
        /// Most members dereference this without a null check. The constructor reads
        /// order.Parameters and order.All(), so a null order fails during construction.
        /// </summary>
        protected Order currentOrder;
        /// <summary>
        /// This may be null because the constructor parameter defaults to null. Most getters fall
        /// back to defaults in that case, but filterMethod and performFindSearch read SetParameters
        /// directly.
        /// </summary>
        protected ItemSetDisplay itemSetDisplay;

        protected ParameterReader parameterReader;
        protected SettingsReader settingsReader;

        private AudioPlayer audioPlayer;
        /// <summary>
        /// Created on first use and then reused. It passes the order's parameter reader when an
        /// order exists, and null otherwise.
        /// </summary>
        protected AudioPlayer AudioPlayer
        {
            get
            {
                if (audioPlayer == null)
                {
                    if (currentOrder != null)
                    {
                        audioPlayer = new AudioPlayer(settings, currentOrder.ParameterReader);
                    }
                    else
                    {
                        audioPlayer = new AudioPlayer(settings, null);
                    }
                }

                return audioPlayer;
            }
        }
        /// <summary>
        /// The visible list. searchTextChangedMethod replaces the whole instance and raises a
        /// notification. constructItemList instead clears and refills the existing instance.
        /// </summary>
        public ObservableCollection<ItemViewCellModel> ListItems { get; set; } = new ObservableCollection<ItemViewCellModel>();
        /// <summary>
        /// The full result set from the last constructItemList call, plus any cells appended by
        /// ShowItemByNumber. In-memory search text filters this list and never changes it.
        /// </summary>
        protected List<ItemViewCellModel> allItems = new List<ItemViewCellModel>();
        /// <summary>
        /// A snapshot of the order's items taken in the constructor. "Remove all" and
        /// removeUnsavedItems skip any item in this set, so items that were on the order before the
        /// view opened are kept.
        /// </summary>
        private HashSet<Item> originalItems = new HashSet<Item>();

        /// <summary>
        /// True only when set parameters exist and their AllowScanning flag is set. It controls
        /// whether the camera button is shown.
        /// </summary>
        private bool allowCameraScanning
        {
            get {
                if (itemSetDisplay != null && itemSetDisplay.SetParameters != null)
                {
                    if (itemSetDisplay.SetParameters.AllowScanning)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
        private bool cameraScanVisible = false;
        /// <summary>
        /// Besides its own name, the setter also notifies SearchRowHeight and SearchVisible,
        /// because both of those getters read this value.
        /// </summary>
        public bool CameraScanVisible
        {
            get
            {
                return cameraScanVisible;
            }
            set
            {
                if (cameraScanVisible != value)
                {
                    cameraScanVisible = value;
                    NotifyPropertyChanged("CameraScanVisible");
                    NotifyPropertyChanged("SearchRowHeight");
                    NotifyPropertyChanged("SearchVisible");

                    CameraVisisbilityApplied?.Invoke(cameraScanVisible);
                }
            }
        }

        private bool cameraScanPaused = false;
        /// <summary>
        /// Set to true while a scanned value is being searched, including any "No Results" alert.
        /// It is cleared afterwards, and it is also cleared on ViewAppearing.
        /// </summary>
        public bool CameraScanPaused
        {
            get
            {
                return cameraScanPaused;
            }
            set
            {
                if (cameraScanPaused != value)
                {
                    cameraScanPaused = value;
                    NotifyPropertyChanged("CameraScanPaused");
                }
            }
        }
        /// <summary>
        /// Returns 26 when a filter or sort string is set, and 0 otherwise so the row collapses.
        /// </summary>
        public virtual double FilterRowHeight
        {
            get
            {
                if (HasFilterSortApplied)
                {
                    return 26;
                }
                return 0;
            }
        }

        public virtual bool HasFilterSortApplied
        {
            get
            {
                if (!string.IsNullOrEmpty(CurrentFilter) || !string.IsNullOrEmpty(CurrentSort))
                {
                    return true;
                }
                return false;
            }
        }

        public bool HasFilter
        {
            get
            {
                return !string.IsNullOrEmpty(CurrentFilter);
            }
        }
        public string CurrentFilter { get; set; }
        public bool HasSort
        {
            get
            {
                return !string.IsNullOrEmpty(CurrentSort);
            }
        }
        public string CurrentSort { get; set; }
        public Category CurrentCategoryFilter { get; set; }

        public bool AllowFiltering
        {
            get
            {
                if (itemSetDisplay != null && itemSetDisplay.SetParameters != null)
                {
                    return itemSetDisplay.SetParameters.EnableFiltering;
                }
                return false;
            }
        }

        /// <summary>
        /// The lowercased display type, with "list" used when it is empty. The code compares it
        /// against "list", "carousel" and "pdf".
        /// </summary>
        private string listDisplayType
        {
            get
            {
                string displayType = "";
                if (itemSetDisplay != null)
                {
                    displayType = itemSetDisplay.Type.ToLower();
                }

                if (string.IsNullOrEmpty(displayType))
                {
                    displayType = "list";
                }
                return displayType;
            }
        }

        /// <summary>
        /// Taken from SetParameters.AutoIncrementQty. When AutoEnter is off, this selects the
        /// quantity increment branch in performFindSearch.
        /// </summary>
        private bool autoIncrementFound
        {
            get
            {
                bool found = false;
                if (itemSetDisplay != null && itemSetDisplay.SetParameters != null)
                {
                    found = itemSetDisplay.SetParameters.AutoIncrementQty;
                }

                return found;
            }
        }
        private bool keepCameralAlive
        {
            get {
                if (currentOrder != null)
                {
                    if (allowCameraScanning)
                    {
                        if (autoIncrementFound)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }
        /// <summary>
        /// Returns the numeric keyboard only when KeypadType equals "numeric", ignoring case. Any
        /// other value, or missing parameters, gives the default keyboard.
        /// </summary>
        public virtual Keyboard KeyboardType
        {
            get
            {
                if (itemSetDisplay != null && itemSetDisplay.SetParameters != null)
                {
                    if (!string.IsNullOrEmpty(itemSetDisplay.SetParameters.KeypadType))
                    {
                        if (itemSetDisplay.SetParameters.KeypadType.ToLower() == "numeric")
                        {
                            return Xamarin.Forms.Keyboard.Numeric;
                        }
                    }
                }
                return Xamarin.Forms.Keyboard.Default;
            }
        }


        public virtual Color BackgroundColor
        {
            get
            {
                return new Color(255, 255, 255, 255);
            }
        }

        public virtual bool AllowItemActions
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Shows the first customer's display name when the order has at least one customer, and
        /// otherwise falls back to the base header.
        /// </summary>
        public override string PrimaryHeaderDisplayString
        {
            get
            {
                if (currentOrder.Customers.Count > 0)
                {
                    return currentOrder.Customers[0].DisplayName;
                }
                return base.PrimaryHeaderDisplayString;
            }
        }
        public override string SecondaryHeaderDisplayString
        {
            get
            {
                return "SEARCH";
            }
        }
        public virtual bool SearchBoxFocused
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// "ADD ALL" and "REMOVE ALL" appear only when the order is not locked and the order
        /// parameters allow it. SlideoutAction receives these labels and compares them in
        /// lowercase.
        /// </summary>
        public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
        {
            get
            {
                ObservableCollection<HamburgerMenuItem> items = new ObservableCollection<HamburgerMenuItem>();
                items.Add(new HamburgerMenuItem("HOME", ""));
                items.Add(new HamburgerMenuItem("", ""));

                if (!currentOrder.Locked)
                {
                    if (parameterReader.AllowAddAll)
                    {
                        items.Add(new HamburgerMenuItem("ADD ALL", ""));
                        items.Add(new HamburgerMenuItem("REMOVE ALL", ""));
                        items.Add(new HamburgerMenuItem("", ""));
                    }
                    items.Add(new HamburgerMenuItem("", ""));
                }
                // The camera setup entry depends on an app setting, not on an order parameter.
                if (settingsReader.AllowCameraScanConfig)
                {
                    items.Add(new HamburgerMenuItem("CAMERA SCANNER SETUP", ""));
                    items.Add(new HamburgerMenuItem("", ""));
                }
                items.Add(new HamburgerMenuItem("USER SETUP", ""));
                items.Add(new HamburgerMenuItem("HELP", ""));
                items.Add(new HamburgerMenuItem("REPORT A PROBLEM", ""));

                return items;
            }
        }
        public override Order CurrentOrder
        {
            get
            {
                return currentOrder;
            }
        }
        public bool ShowTotals { get; set; } = true;

        private int carouselFocusedIndex;

        /// <summary>
        /// Only relevant in carousel mode. It is true when the focused index is above 0, which
        /// means there is an item to the left.
        /// </summary>
        public bool IsMoreLeftVisible
        {
            get
            {
                if (listDisplayType == "carousel") {
                    if (carouselFocusedIndex > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// For example, with 3 items and focus on index 2, 2 &lt; 2 is false and the right arrow
        /// hides. At index 1 it shows.
        /// </summary>
        public bool IsMoreRightVisible
        {
            get
            {
                if (listDisplayType == "carousel")
                {
                    if (carouselFocusedIndex < ListItems.Count - 1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// A carousel scrolls horizontally and every other display type lays out vertically. The
        /// type is recomputed on each read.
        /// </summary>
        public virtual Orientation ItemOrientation
        {
            get
            {
                string displayType = "";
                if (itemSetDisplay != null)
                {
                    displayType = itemSetDisplay.Type.ToLower();
                }
                if (displayType == "carousel") {
                    return Orientation.Horizontal;
                }
                return Orientation.Vertical;
            }
        }

        /// <summary>
        /// Carousel tiles take their height from App.ScreenWidth. Other display types use the
        /// TileHeight order parameter.
        /// </summary>
        public virtual double ItemTileHeight
        {
            get
            {
                string displayType = "";
                if (itemSetDisplay != null)
                {
                    displayType = itemSetDisplay.Type.ToLower();
                }
                    
                if (displayType == "carousel")
                {
                    return App.ScreenWidth;
                }
                return parameterReader.TileHeight;
            }
        }

        /// <summary>
        /// Each read builds a new template. In list mode, every cell the template creates gets its
        /// own ItemViewCellFactory bound to the current order.
        /// </summary>
        public virtual DataTemplate ItemTemplate
        {
            get
            {
                string displayType = "";
                if (itemSetDisplay != null)
                {
                    displayType = itemSetDisplay.Type.ToLower();
                }

                if (displayType == "carousel")
                {
                    var factory = new DataTemplate(() => {
                        return new CarouselViewCell();
                    });

                    return factory;
                }
                var factory2 = new DataTemplate(() =>
                {
                    var icf2 = new ItemViewCellFactory(currentOrder);
                    return icf2.Create();
                });

                return factory2;
            }
        }

        public virtual bool CameraVisible
        {
            get
            {
                return true;
            }
        }

        public virtual bool CameraButtonVisible
        {
            get
            {
                // The camera button follows allowCameraScanning alone. CameraVisible is always
                // true in this class.
                if (allowCameraScanning)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The search box is hidden when ShowSearch is off, while the camera scanner occupies its
        /// row, or when the display type is anything other than "list".
        /// </summary>
        public virtual bool SearchVisible
        {
            get
            {
                if (!ShowSearch)
                {
                    return false;
                }
                if (CameraScanVisible)
                {
                    return false;
                }

                if (listDisplayType != "list")
                {
                    return false;
                }
                return true;
            }
        }
        public virtual bool SearchButtonVisible
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The camera scanner and the search box share this row, so its height comes from whichever
        /// one is showing. It is 0 when neither is.
        /// </summary>
        public double SearchRowHeight
        {
            get
            {
                if (CameraScanVisible)
                {
                    // A ScannerWindowHeight above 1 is an absolute height. For example, 250 gives
                    // a 250-unit row.
                    if (ScannerConfiguration.ScannerWindowHeight > 1)
                    {
                        return ScannerConfiguration.ScannerWindowHeight;
                    }

                    // A value of 1 or below is a fraction of the display height, and 0 or below
                    // becomes 0.33. For example, 0.5 on a 1920-high display gives 960.
                    float scannerPercentHeight = ScannerConfiguration.ScannerWindowHeight;
                    if (scannerPercentHeight <= 0)
                    {
                        scannerPercentHeight = 0.33f; //default is 33% of screen height
                    }

                    double scannerHeight = DependencyService.Get<IDevice>().DisplayHeight * scannerPercentHeight;
                    if (scannerHeight <= 0)
                    {
                        scannerHeight = 180f; //safety check, just in case SF returns 0.0
                    }
                    return scannerHeight;
                }

                // The plain search box uses a fixed 40-unit row.
                if (SearchVisible)
                {
                    return 40;
                }
                return 0;
            }
        }

        private ScanConfiguration scanConfiguration;
        /// <summary>
        /// Loaded once for the current order on first access and cached for the life of the view
        /// model.
        /// </summary>
        public ScanConfiguration ScannerConfiguration
        {
            get
            {
                if (scanConfiguration == null)
                {
                    scanConfiguration = ScanConfiguration.Get(currentOrder);
                }
                return scanConfiguration;
            }
        }

        public DocumentViewer Document { get; set; }

        /// <summary>
        /// The document row takes all remaining space in pdf mode, or whenever the loaded document
        /// reports that it is visible. Otherwise it collapses to 0.
        /// </summary>
        public GridLength DocumentRowHeight
        {
            get
            {
                if (listDisplayType == "pdf")
                {
                    return new GridLength(1, GridUnitType.Star);
                }
                if (Document != null)
                {
                    if (Document.IsVisible)
                    {
                        return new GridLength(1, GridUnitType.Star);
                    }
                }
                return new GridLength(0);
            }

        }

        /// <summary>
        /// In pdf mode the list row collapses so that the document alone fills the page.
        /// </summary>
        public GridLength ListRowHeight
        {
            get
            {
                if (listDisplayType == "pdf")
                {
                    return new GridLength(0);
                }
                return new GridLength(1, GridUnitType.Star);
            }
        }

        /// <summary>
        /// Both ShowTotals and a TotalModel are required. The constructor assigns a LiveTotalModel,
        /// so the model is non-null unless a subclass overrides or clears it.
        /// </summary>
        public virtual bool TotalsVisible
        {
            get
            {
                if (!ShowTotals)
                {
                    return false;
                }

                if (TotalModel != null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Must agree with TotalsVisible: the row is 40 exactly when totals are visible.
        /// </summary>
        public double TotalRowHeight
        {
            get
            {
                if (!ShowTotals)
                {
                    return 0;
                }
                if (TotalModel != null)
                {
                    return 40;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns 60 only when ShowDismissOption is true. The base class returns false, so only
        /// subclasses that override it show the row.
        /// </summary>
        public double DismissRowHeight
        {
            get
            {
                if (ShowDismissOption)
                {
                    return 60;
                }
                return 0;
            }
        }

        /// <summary>
        /// The key that doNotShowMethod sets or removes in Flags. Subclasses that enable dismissal
        /// supply it.
        /// </summary>
        public virtual string DismissalKeyValue
        {
            get
            {
                return "";
            }
        }
        public virtual bool ShowDismissOption
        {
            get
            {
                return false;
            }
        }

        public virtual bool ShowDoneButton
        {
            get
            {
                return true;
            }
        }

        public virtual ImageSource DoneImage
        {
            get
            {
                return ImageSource.FromResource("Shared.Resources.Images.circle_meta.png");
            }
        }
        /// <summary>
        /// Uses the same HomeScreen check as doneMethod, so the label names the page that
        /// doneMethod returns to.
        /// </summary>
        public virtual string DoneText
        {
            get
            {
                if (settingsReader.HomeScreen == "dashboard")
                {
                    return "DASHBOARD";
                }
                return "TO ORDER";
            }
        }
        public virtual ImageSource BackImage
        {
            get
            {
                return ImageSource.FromResource("Shared.Resources.Images.circle_back.png");
            }
        }
        public virtual string BackText
        {
            get
            {
                return "BACK";
            }
        }
        public bool ShowSearch
        {
            get;
            set;
        } = true;
        
        /// <summary>
        /// List mode counts the filtered ListItems. Other modes count allItems, because search does
        /// not apply to them.
        /// </summary>
        public string ResultCountText
        {
            get
            {
                if (listDisplayType == "list")
                {
                    return ListItems.Count.ToString() + " ITEMS";
                }
                else
                {
                    return allItems.Count.ToString() + " ITEMS";
                }
            }
        }
        public virtual TotalModel TotalModel { get; set; }
        public string SearchText { get; set; }
        public TapCommand CameraCommand { get; set; }
        public TapCommand SearchCommand { get; set; }
        public TapCommand FilterCommand { get; set; }

        public Command SearchTextChangedCommand { get; set; }
        public TapCommand DoneCommand { get; set; }

        public TapCommand ItemTappedCommand { get; set; }
        public Command CameraValueScanned { get; set; }
        public TapCommand CameraCloseCommand { get; set; }
        public TapCommand MoreLeftCommand { get; set; }
        public TapCommand MoreRightCommand { get; set; }

        /// <summary>
        /// Initialised before the constructor body runs, from a fresh SettingsReader over
        /// Settings.Instance. Only scans that reach the auto-enter or auto-increment branches are
        /// logged.
        /// </summary>
        private ScanTracker tracker = new ScanTracker(new SettingsReader(Setup.Settings.Instance).CameraScanEngineFlag);

        /// <summary>
        /// The base filter. onFilterSelected copies its categories, scan and items into a new
        /// Filter for each selection, so this field is not changed by popup choices.
        /// </summary>
        protected Filter filter = new Filter();

        public bool DoNotShow { get; set; }
        public Command DoNotShowCommand { get; set; }

        /// <summary>
        /// order must be non-null. itemSetDisplay is optional, and without it the display falls
        /// back to a plain list without scanning or filtering.
        /// </summary>
        public ItemListViewModel(INavigation navigation, Order order, ItemSetDisplay itemSetDisplay = null)
                            : base(navigation)
        {
            currentOrder = order;

            this.itemSetDisplay = itemSetDisplay;

            parameterReader = new ParameterReader(order.Parameters);
            settingsReader = new SettingsReader(settings);

            TotalModel = new LiveTotalModel(order);


            // Snapshotted before any search runs, so items that constructItemList later adds to
            // the order are not treated as original.
            foreach (Item item in order.All())
            {
                originalItems.Add(item);
            }

            CameraCommand = new TapCommand(cameraMethod, cameraCanExecute, 1000);

            CameraValueScanned = new Command(cameraValueScanned);
            CameraCloseCommand = new TapCommand(closeCameraMethod, 1000);

            FilterCommand = new TapCommand(filterMethod, 1000);
            SearchCommand = new TapCommand(searchMethod, searchCanExecute, 1000);
            SearchTextChangedCommand = new Command(searchTextChangedMethod);

            DoneCommand = new TapCommand(baseDoneMethod, 1000);

            ItemTappedCommand = new TapCommand(itemTappedMethod, 1000);


            MoreLeftCommand = new TapCommand(moreLeftMethod, 500);
            MoreRightCommand = new TapCommand(moreRightMethod, 500);

            // A DocumentViewer is created even when there is no set display, in which case the
            // path passed is null. When loading completes, "Document" is re-notified so that
            // DocumentRowHeight is re-read.
            Document = new DocumentViewer(itemSetDisplay?.DocumentPath);
            Document.OnLoadComplete += Document_OnLoadComplete;

            DoNotShowCommand = new Command(doNotShowMethod);
        }

        /// <summary>
        /// Restores the scanner if it was open when the page last disappeared, for example before a
        /// detail page was pushed. It also releases any scan pause left behind.
        /// </summary>
        public override void ViewAppearing(bool firstApperance)
        {
            base.ViewAppearing(firstApperance);

            if (CameraScanPaused)
            {
                CameraScanPaused = false;
            }

            if (cameraWasVisible)
            {
                CameraScanVisible = true;
            }
        }

        private bool cameraWasVisible;
        /// <summary>
        /// The current visibility must be captured before it is set to false. Otherwise
        /// ViewAppearing would never reopen the camera.
        /// </summary>
        public override void ViewDisappearing()
        {
            cameraWasVisible = CameraScanVisible;
            CameraScanVisible = false;
            base.ViewDisappearing();
        }

        /// <summary>
        /// Does nothing unless the dismiss option is shown. Otherwise it toggles DoNotShow and
        /// stores the choice under DismissalKeyValue in Flags, setting the key when checked and
        /// removing it when unchecked.
        /// </summary>
        private void doNotShowMethod()
        {
            if (!ShowDismissOption)
            {
                return;
            }

            
            DoNotShow = !DoNotShow;
            NotifyPropertyChanged("DoNotShow");
            if (DoNotShow)
            {
                Flags.Set(DismissalKeyValue);
            }
            else
            {
                Flags.Remove(DismissalKeyValue);
            }
        }




        /* PUBLIC METHODS*/
        public void ReportFocusedItemByNumber(string itemNumber)
        {
            // Uses the first visible cell that matches the trimmed number, so itemNumber must be
            // non-null. With no match nothing happens and no alert is shown.
            ItemSearchHelper sh = new ItemSearchHelper();
            ItemViewCellModel item = ListItems.FirstOrDefault(x => sh.IsMatch(x.Item, itemNumber.Trim()));
            if (item != null)
            {
                item.Flash();
                OnItemFocused?.Invoke(item);
            }
        }

        /// <summary>
        /// Called by the view as the carousel moves, and by constructItemList with 0. The arrow
        /// getters are re-notified because both read carouselFocusedIndex.
        /// </summary>
        public void ReportFocusedIndex(int index)
        {
            carouselFocusedIndex = index;
            NotifyPropertyChanged("IsMoreLeftVisible");
            NotifyPropertyChanged("IsMoreRightVisible");
        }

        /* END PUBLIC METHODS */

        private void moreLeftMethod()
        {
            // At the first item this returns without action. Otherwise, for example from index 2,
            // it asks the view to focus ListItems[1] and then records 1.
            if (carouselFocusedIndex <= 0)
            {
                return;
            }
            OnItemFocused?.Invoke(ListItems[carouselFocusedIndex - 1]);
            ReportFocusedIndex(carouselFocusedIndex - 1);
        }
        private void moreRightMethod()
        {
            // At the last item this returns without action. For example, with 4 items and index 3,
            // 3 >= 3 stops it.
            if (carouselFocusedIndex >= ListItems.Count - 1)
            {
                return;
            }

            OnItemFocused?.Invoke(ListItems[carouselFocusedIndex + 1]);
            ReportFocusedIndex(carouselFocusedIndex + 1);
        }

        private void Document_OnLoadComplete(object sender, EventArgs e)
        {
            NotifyPropertyChanged("Document");
        }
        public override async Task SlideoutAction(object obj)
        {
            // Menu labels arrive in uppercase and are compared in lowercase.
            string option = obj.ToString().ToLower();
            if (option == "add all")
            {
                await ShowWaitScreen("adding items...");
                await Task.Delay(250);
                List<ItemViewCellModel> items = new List<ItemViewCellModel>();
                // In list mode only the currently filtered cells are affected. Other modes act on
                // every result.
                if (listDisplayType == "list")
                {
                    items.AddRange(ListItems);
                }
                else
                {
                    items.AddRange(allItems);
                }
                foreach (ItemViewCellModel model in items)
                {
                    // Only items whose details are orderable are saved. Each cell is then notified
                    // so that its inputs show the saved state.
                    if (model.Item.Details.IsOrderable)
                    {
                         model.Item.Save(true);
                        model.NotifyInputPropertiesChanged();
                    }
                }
                
                await HideWaitScreen();
            }
            else if (option == "remove all")
            {
                await ShowWaitScreen("removing items...");
                await Task.Delay(250);
                List<ItemViewCellModel> items = new List<ItemViewCellModel>();
                if (listDisplayType == "list")
                {
                    items.AddRange(ListItems);
                }
                else
                {
                    items.AddRange(allItems);
                }
                foreach (ItemViewCellModel model in items)
                {
                    // Items that were on the order when the view opened are left alone. Every
                    // other listed item is marked deleted, set to quantity 0 and saved.
                    if (!originalItems.Contains(model.Item))
                    {
                        model.Item.Deleted = true;
                        model.Item.Qty = 0;
                        model.Item.Save(true);
                        model.NotifyInputPropertiesChanged();
                    }
                }
                await HideWaitScreen();
            }
            else if (option == "print tags")
            {
                // Tag printing runs only when a label format is configured. On iOS the printer
                // address is used instead of its name.
                if (settings.Bluetooth.LabelFormat != null)
                {
                    Order order = PrintableObject as Order;
                    await ShowWaitScreen("printing labels...");
                    string printerName = settings.Bluetooth.PrinterName;
                    if (Device.RuntimePlatform == "iOS")
                    {
                        printerName = settings.Bluetooth.PrinterAddress;
                    }

                    // Starts at 800 ms. The order's PrintingDelayMillis replaces it, and any
                    // exception while reading that value is swallowed, which leaves 800.
                    int delay = 800;
                    
                    try
                    {
                        ParameterReader pr = new ParameterReader(order.Parameters);
                        delay = pr.PrintingDelayMillis;
                    }
                    catch
                    {

                    }

                    // Iterates all results regardless of the current search text. Each printable
                    // item's label is sent in turn, and each send is awaited before the next.
                    foreach (ItemViewCellModel model in allItems)
                    {
                        Item item = model.Item;

                        PrintHelper helper = new PrintHelper(item);

                        if (helper.CanPrintTag())
                        {
                            string formattedData = settings.Bluetooth.LabelFormat.Construct(item);
                            await DependencyService.Get<IBluetooth>().SendData(printerName, formattedData, delay);
                        }
                    }
                    
                    await HideWaitScreen();
                }
            }
            else
            {
                // Any other menu option goes to the base handler.
                base.SlideoutAction(obj);
            }
        }

        bool cameraCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Opening the scanner also hides the search box and resizes its row through the
        /// CameraScanVisible setter.
        /// </summary>
        public virtual void cameraMethod()
        {
            CameraScanVisible = true;
        }
        protected virtual void closeCameraMethod()
        {
            CameraScanVisible = false;
        }
        public async void cameraValueScanned(object obj)
        {
            // A null scan result is ignored. Any other value is forwarded without being awaited.
            if (obj == null)
            {
                return;
            }

            onCameraValueScanned(obj);
        }

        /// <summary>
        /// The object is cast to ScanResult and its Value is used as the search text. The scan
        /// stays paused until the match and any alert have completed.
        /// </summary>
        public async Task onCameraValueScanned(object obj)
        {
            CameraScan.ScanResult result = obj as CameraScan.ScanResult;

            CameraScanPaused = true;
            await performFindSearch(result.Value, true);
            CameraScanPaused = false;
        }

        public async void filterMethod()
        {
            List<Category> categories = new List<Category>();
            // Categories are fetched from the service only when the set enables them, limited by
            // the base filter's categories and with a wait screen shown during the request.
            // Otherwise the popup gets an empty category list.
            if (itemSetDisplay.SetParameters.EnableCategories)
            {
                await ShowWaitScreen("preparing filter...");

                WebApiCategory catService = new WebApiCategory(settings);
                CategoryResponseRev response = await catService.Get(settings.User, currentOrder, filter.Categories);
                categories.AddRange(response.Categories);

                await HideWaitScreen();
            }

            // The popup is preselected with the current category, filter and sort. Its result
            // comes back through onFilterSelected.
            ItemFilterPopup popup = new ItemFilterPopup(categories, CurrentCategoryFilter, itemSetDisplay.SetParameters.Filters, CurrentFilter,
                itemSetDisplay.SetParameters.Sorts, CurrentSort, onFilterSelected);

            await PopupNavigation.Instance.PushAsync(popup, false);
        }

        private async void onFilterSelected(Category category, string selectedFilter, string selectedSort)
        {
            // Closes the popup before showing the wait screen.
            await PopupNavigation.Instance.PopAsync();
            await ShowWaitScreen("updating results...");

            CurrentCategoryFilter = category;
            CurrentFilter = selectedFilter;
            CurrentSort = selectedSort;
            // Builds a new Filter from the base filter each time, so selections do not accumulate
            // across popup uses. Only the chosen category is added, together with the selected
            // filter and sort strings.
            Filter newFilter = null;
            if (filter == null)
            {
                newFilter = new Filter();
            }
            else
            {
                newFilter = new Filter(filter.Categories);
            }
            if (CurrentCategoryFilter != null)
            {
                newFilter.Categories.Add(CurrentCategoryFilter);
            }

            if (filter != null)
            {
                newFilter.Scan = filter.Scan;
                newFilter.Items = filter.Items;
            }

            newFilter.AdditionalFilter.Add(selectedFilter);
            newFilter.AdditionalSort.Add(selectedSort);

            // Every property that reads CurrentFilter or CurrentSort is re-notified, so the filter
            // row and indicators update before the search runs.
            NotifyPropertyChanged("HasFilterSortApplied");
            NotifyPropertyChanged("FilterRowHeight");
            NotifyPropertyChanged("CurrentFilter");
            NotifyPropertyChanged("CurrentSort");
            NotifyPropertyChanged("HasFilter");
            NotifyPropertyChanged("HasSort");
            //search

            WebApiItem searchService = new WebApiItem(settings);
            // The server search uses the new filter together with the current SearchText. A null
            // response or null details leaves the existing lists unchanged.
            ItemSearchResponseRev response = await searchService.Search(settings.User, currentOrder, newFilter, SearchText);
            if (response != null)
            {
                if (response.ItemDetails != null)
                {
                    constructItemList(response.ItemDetails);
                }
            }

            // we need to make sure items that are found in this categories have it stored for use later
            if (category != null)
            {
                // After a category is chosen, every result is tagged with that category's ID as
                // its ListId. itemTappedMethod copies this ListId to a new substitute item.
                foreach (ItemViewCellModel item in allItems)
                {
                    item.Item.ListId = category.ID;
                }
            }

            await HideWaitScreen();
        }

        private bool searchCanExecute()
        {
            // The search command can run only when there is non-empty search text.
            if (string.IsNullOrEmpty(SearchText))
            {
                return false;
            }
            return true;
        }

        public virtual void searchMethod()
        {

        }

        /// <summary>
        /// Looks for a match only among the visible cells, using the trimmed text. With no match it
        /// shows an alert and returns null. Otherwise it returns the matched cell.
        /// </summary>
        private async Task<ItemViewCellModel> performFindSearch(string scannedText, bool scanned)
        {
            ItemSearchHelper sh = new ItemSearchHelper();
            ItemViewCellModel item = ListItems.FirstOrDefault(x => sh.IsMatch(x.Item, scannedText.Trim()));

            if (item != null)
            {
                OnItemFocused?.Invoke(item);

                // With AutoEnter set, a match is acted on immediately. If only auto-increment is
                // set, the quantity is raised. With neither, the item is only focused.
                if (itemSetDisplay.SetParameters.AutoEnter)
                {
                    Item tempItem = item.Item; ;
                    if (scanned)
                    {
                        //this is a auto enter still 
                        tracker.Log(tempItem);
                    }

                    // A popup option of type "listqty" gets special handling. The rescan sound
                    // plays only when it is the item's only option.
                    Option listQtyOption = tempItem.Details.OptionList.FirstOrDefault(x => x.Popup && x.Type.ToLower() == "listqty");
                    if (listQtyOption != null)
                    {
                        if (tempItem.Details.OptionList.Count == 1)
                        {
                            AudioPlayer.Play(AudioPlayerSound.Rescan);
                            //auto increment that value!
                            if (listQtyOption.OptionParameter.AutoIncIfSingle && listQtyOption.OptionItems.Count == 1)
                            {
                                int count = 0;
                                int.TryParse((listQtyOption.OptionItems[0].Value), out count);
                                count = count + 1;
                                tempItem.Qty = count;
                                listQtyOption.OptionItems[0].Value = count.ToString();
                                // Reblob runs after the option value changes and before the save.
                                OptionHelper.Reblob(tempItem);

                                item.Item.Save(true);
                                item.Flash();
                                item.NotifyInputPropertiesChanged();
                            }
                            else
                            {
                                // Any other option layout opens the item as if it had been tapped,
                                // which may start the substitute flow.
                                itemTappedMethod(item);
                            }
                        }
                        else
                        {
                            itemTappedMethod(item);
                        }
                    }
                    else
                    {
                        itemTappedMethod(item);
                    }
                }
                else if (autoIncrementFound)
                {
                    // The item is undeleted first, so a scan brings back an item that "remove all"
                    // had cleared.
                    item.Item.Deleted = false;
                    // Only items with a positive ID are incremented. For example, an item with ID
                    // 0 is saved and flashed with its quantity unchanged.
                    if (item.Item.ID > 0)
                    {
                        item.Item.Qty = item.Item.Qty + 1;
                    }
                    if (scanned)
                    {
                        //this is a auto enter still 
                        tracker.Log(item.Item);
                    }

                    item.Item.Save(true);
                    item.Flash();
                    item.NotifyInputPropertiesChanged();
                }
            }
            else
            {
                await DisplayAlert("No Results", "Sorry, we were unable to find anything matching the value of " + scannedText, "Okay");
            }

            return item;
        }
        /// <summary>
        /// Filters the full result set against SearchText and publishes the result as a new
        /// ListItems. Because allItems is untouched, widening the text can bring earlier results
        /// back.
        /// </summary>
        public virtual void searchTextChangedMethod(object obj)
        {
            //do an in-line filter...
            List<ItemViewCellModel> shortList = new List<ItemViewCellModel>();
            ItemSearchHelper sh = new ItemSearchHelper();
            foreach (ItemViewCellModel item in allItems)
            {
                if (sh.IsMatch(item.Item, SearchText))
                {
                    shortList.Add(item);
                }
            }

            ListItems = new ObservableCollection<ItemViewCellModel>(shortList);
            NotifyPropertyChanged("ListItems");
            NotifyPropertyChanged("ResultCountText");
        }

        
        protected void constructItemList(List<ItemDetail> itemDetails)
        {
            // A null list leaves both collections as they are. Any non-null list, even an empty
            // one, clears them.
            if (itemDetails == null)
            {
                return;
            }

            Dictionary<string, ItemGroupViewCellModel> groups = new Dictionary<string, ItemGroupViewCellModel>();

            allItems.Clear();
            ListItems.Clear();

            ItemViewCellModelFactory factory = new ItemViewCellModelFactory(currentOrder);
            foreach (ItemDetail detail in itemDetails)
            {
                Item item = null;
                // An existing order item is reused only when the parameters allow neither form of
                // multiple item instances. Otherwise a new Item is always created for each detail.
                if (!parameterReader.AllowMultipleItemInstances && !parameterReader.AllowMultipleItemInstancesNonSequential)
                {
                    item = currentOrder.Find(detail.Number, true);
                }

                if (item != null)
                {
                    if (item.Details != null)
                    {
                        // A found item with more than one detail entry is discarded, so a new item
                        // is built from this detail.
                        if (item.ItemDetails.Count > 1)
                        {
                            //by default, we want to show the child item for a matrix search value
                            //however, we need to allow access to the parent item *only* if its available for ordering
                            item = null;
                        }
                    }
                }

                // A reused item keeps its state and only takes the group ID and description from
                // the response.
                if (item != null)
                {
                    item.Details.GroupId = detail.GroupId;
                    item.Details.GroupDescription = detail.GroupDescription;
                }
                else
                {
                    // New items are added to the order straight away. removeUnsavedItems takes
                    // them off again on back or done if they are still unsaved, with an ID of 0 or
                    // below.
                    item = new Item(currentOrder, detail.Number);
                    item.ApplyDetails(detail);

                    //apply the ones from the response...
                    currentOrder.Add(item);
                }


                ItemViewCellModel model = factory.Create(item, onActionClicked, AllowItemActions);

                // Cells built here have delete prompts and right swipe disabled. Taps are routed
                // to this view model's ItemTappedCommand.
                model.ShowDeletePrompt = false;
                model.AllowRightSwipe = false;

                // The count is taken before the add, so the second of 5 details reads "ITEM 2 OF
                // 5".
                model.CounterString = "ITEM " + (allItems.Count + 1).ToString() + " OF " + itemDetails.Count.ToString();
                model.ItemTappedCommand = ItemTappedCommand;

                ListItems.Add(model);
                allItems.Add(model);
            }

            NotifyPropertyChanged("ResultCountText");

            // Resets the carousel focus to the first item and refreshes the arrows for the new
            // list.
            ReportFocusedIndex(0);
        }

        /// <summary>
        /// Tile action buttons on a cell hand their item and action model to ItemActionHelper.
        /// </summary>
        private void onActionClicked(Item item, Controls.Buttons.TileActionViewModel model)
        {
            ItemActionHelper helper = new ItemActionHelper();
            helper.ShowItems(navigation, settings, currentOrder, item, model);
        }

        /// <summary>
        /// Cleans up first, so the order no longer holds unsaved items added by this list when
        /// OnBack is raised.
        /// </summary>
        public override void BackMethod()
        {
            removeUnsavedItems();
            base.BackMethod();
            OnBack?.Invoke();
        }

        /// <summary>
        /// Cleanup always runs before doneMethod, so subclasses that override doneMethod still get
        /// it.
        /// </summary>
        void baseDoneMethod()
        {
            removeUnsavedItems();
            doneMethod();
        }



        /// <summary>
        /// Returns to the dashboard or the order page depending on the HomeScreen setting. It then
        /// pops once more without awaiting, and raises OnDone with null last.
        /// </summary>
        protected virtual async void doneMethod()
        {

            NavigationHelper helper = new NavigationHelper(navigation);
            if (settingsReader.HomeScreen == "dashboard")
            {
                await helper.PopToViewType(typeof(OrderDashboardView));
                navigation.PopAsync(false);
            }
            else
            {
                await helper.PopToViewType(typeof(OrderView));
                navigation.PopAsync(false);
            }

            OnDone?.Invoke(null);
        }

        protected void removeUnsavedItems()
        {
            // The candidates are collected with FindAll before removal starts, so the order is not
            // changed while this list is being enumerated.
            List<Item> items = currentOrder.All().FindAll(x => x.ID <= 0);
            foreach (Item i in items)
            {
                // An item is removed only if it has no saved ID and was not on the order when the
                // view opened.
                if (!originalItems.Contains(i))
                {
                    currentOrder.Remove(i);
                }
            }
        }

        public async void ShowItemByNumber(string itemNumber)
        {
            ItemSearchHelper sh = new ItemSearchHelper();
            // A visible match is opened directly. With no visible match, the item is looked up on
            // the order or created, then given a cell.
            ItemViewCellModel model = ListItems.FirstOrDefault(x => sh.IsMatch(x.Item, itemNumber.Trim()));

            if (model != null)
            {
                itemTappedMethod(model);
            }
            else
            {
                //we need to do a lookup...
                Item item = currentOrder.Find(itemNumber, false);
                // An unknown number becomes a new order item that InstantLookupHandler fills. The
                // resulting cell is appended to both lists before it is opened.
                if (item == null)
                {
                    item = new Item(currentOrder, itemNumber);
                    currentOrder.Add(item);
                    InstantLookupHandler lookup = new InstantLookupHandler(navigation, currentOrder, settings);
                    await lookup.Lookup(item, 0);
                }
                ItemViewCellModelFactory factory = new ItemViewCellModelFactory(currentOrder);
                model = factory.Create(item, onActionClicked, AllowItemActions);

                model.ShowDeletePrompt = false;
                model.AllowRightSwipe = false;

                model.ItemTappedCommand = ItemTappedCommand;

                ListItems.Add(model);
                allItems.Add(model);
                itemTappedMethod(model);

            }
        }

        /// <summary>
        /// Set each time an item is opened, and cleared by onListQtyDone when the quantity page
        /// finishes.
        /// </summary>
        private Item currentlyViewedItem;

        protected async void itemTappedMethod(object obj)
        {
            if (obj == null)
            {
                return;
            }

            ItemViewCellModel viewCell = obj as ItemViewCellModel;
            Item item = viewCell.Item;


            // When the item names a substitute, the substitute is fetched and offered before the
            // item is opened. Declining closes the wait screen and opens nothing.
            if (item.Details.HasSubstitute)
            {

                await ShowWaitScreen("retrieving substitute...");

                Item substitute = new Item();
                substitute.Number = item.Details.Substitute;
                WebApiItem iService = new WebApiItem(settings);
                ItemDetailResponseRev response = await iService.Lookup(settings.User, currentOrder, substitute);
                // An empty lookup result shows an alert and stops, and the original item stays on
                // the order.
                if (response.ItemDetails.Count == 0)
                {
                    await DisplayAlert("Unknown Substitute", "Sorry, but we were unable to get the substitute information.  Please check your connection and try again later.", "Okay");
                    await HideWaitScreen();
                    return;
                }
                ItemDetail detail = response.ItemDetails[0];

                if (await DisplayAlert("Substitute Item", "There is a substitute for this item.\r\n\r\n" + detail.Number + "\r\n" + detail.Description + "\r\n\r\nWould you like to use this item?", "Yes", "No"))
                {
                    //replace the model - and remove the original
                    currentOrder.Remove(item);

                    int index = -1;
                    ItemGroupViewCellModel group = null;

                    // The index into allItems is captured before the cell is removed, so the
                    // substitute can later take the original's slot there.
                    int allIndex = allItems.IndexOf(viewCell);
                    removeViewCell(viewCell, out index, out group);
                    string originalNumber = item.Number;
                    string originalDescription = item.Details.Description;

                    string listId = item.ListId;

                    // A substitute that is already on the order is reused. Otherwise a new item is
                    // built from the lookup details and inherits the original's ListId. Either way
                    // it records the original number and description.
                    item = currentOrder.Find(substitute.Number, true);
                    if (item == null)
                    {

                        item = new Item(currentOrder, substitute.Number);
                        item.ApplyDetails(response.ItemDetails);
                        item.ListId = listId;

                        item.OriginalItem = originalNumber;
                        item.OriginalDescription = originalDescription;

                        currentOrder.Add(item);
                    }
                    else
                    {
                        item.OriginalItem = originalNumber;
                        item.OriginalDescription = originalDescription;
                    }

                    ItemViewCellModelFactory factory = new ItemViewCellModelFactory(currentOrder);
                    // The substitute cell is created with item actions off, whatever
                    // AllowItemActions returns.
                    ItemViewCellModel model = factory.Create(item, onActionClicked, false);

                    model.ShowDeletePrompt = false;
                    model.AllowRightSwipe = false;
                    model.ItemTappedCommand = ItemTappedCommand;


                    insertViewCell(model, index, group);
                    if (allIndex >= 0)
                    {
                        allItems[allIndex] = model;
                    }
                }
                else
                {
                    await HideWaitScreen();
                    return;
                }

                await HideWaitScreen();
            }

            currentlyViewedItem = item;
            // An item whose only option is a popup "listqty" opens the quantity page. Any other
            // item opens the detail page. Both pages call back to refresh the cell.
            Option listQtyOption = item.Details.OptionList.FirstOrDefault(x => x.Popup && x.Type.ToLower() == "listqty");
            if (listQtyOption != null && item.Details.OptionList.Count == 1)
            {
                OptionListQtyView view = new OptionListQtyView(item, listQtyOption, false, true);
                view.OnModified = OnItemModified;
                view.OnDone = onListQtyDone;
                await navigation.PushAsync(view, false);
            }
            else
            {
                DetailView view = new DetailView(currentOrder, item);
                view.OnItemDeleted = OnItemDeleted;
                view.OnItemModified = OnItemModified;
                await navigation.PushAsync(view, false);
            }
        }

        private void onListQtyDone(object obj)
        {
            if (currentlyViewedItem == null)
            {
                return;
            }
            currentlyViewedItem = null;
        }

        /// <summary>
        /// Reports the cell's position before removing it, or -1 if the cell is not in ListItems.
        /// group is always returned as null.
        /// </summary>
        void removeViewCell(ItemViewCellModel viewCell, out int index, out ItemGroupViewCellModel group)
        {
            index = -1;
            group = null;
            index = ListItems.IndexOf(viewCell);
            ListItems.Remove(viewCell);
        }

        /// <summary>
        /// Inserts the cell back at the reported position. The group argument is ignored.
        /// </summary>
        void insertViewCell(ItemViewCellModel viewCell, int index, ItemGroupViewCellModel group)
        {
            ListItems.Insert(index, viewCell);
        }
        /// <summary>
        /// A deleted item keeps its cell, which is only refreshed like a modified one.
        /// </summary>
        void OnItemDeleted(Item item)
        {
            OnItemModified(item);
        }

        void OnItemModified(Item item)
        {
            // Looks up the cell by item reference. Cells for custom items also refresh their
            // custom properties before the shared input properties.
            ItemViewCellModel model = ListItems.FirstOrDefault(x => x.Item == item);
            if (model != null)
            {
                if (model is CustomItemViewCellModel)
                {
                    ((CustomItemViewCellModel)model).NotifyCustomPropertiesChanged();
                }
                model.NotifyInputPropertiesChanged();
            }
        }
    }
}
