/*
 * Drives an order cart screen: it keeps one order, shows its undeleted items as rows in Items, and
 * turns typed or scanned entries into new rows, quantity changes or rescan counters. Every entry
 * flows through performSearch, which reads and clears the search text, then finds or adds the
 * item, runs the lookup, handles multi-item prompts and on-demand tag printing, and ends in
 * completeSearch. Slide-out menu entries and shortcut buttons open other views, and most of them
 * pass populateItemList as a callback so the list is rebuilt on return. Camera visibility, pause
 * state, previousItem and the hardware reader state are shared by the search, lifecycle and camera
 * methods. The constructor must build the parameter reader and factories before it fills the list
 * and enables the reader.
 */
using AirServices.DTO.Responses;

using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using Shared.Audio;
using Shared.Background.Tasks;
using Shared.Commands;
using Shared.Controls.Buttons;
using Shared.Controls.Panels;
using Shared.Converters;
using Shared.Data.Repositories;
using Shared.Delegates;
using Shared.Enums;
using Shared.Extensions;
using Shared.Helpers.Barcodes;
using Shared.Helpers.Items;
using Shared.Helpers.Printing;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Containers;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Elements.Handlers.Lookup;
using Shared.Ordering.Favorites;
using Shared.Ordering.Factories;
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Base;
using Shared.Ordering.Helpers;
using Shared.Scanners;
using Shared.ServiceInterfaces;
using Shared.Setup.Config;
using Shared.ViewCellModels.Items;
using Shared.ViewCellModels.Items.Factories;
using Shared.ViewCells.Items.Factories;
using Shared.ViewModels.Ordering.Submodels;
using Shared.ViewPopups.Sorting;
using Shared.Views.Categories;
using Shared.Views.Instructions;
using Shared.Views.Instructions.Interfaces;
using Shared.Views.Items;
using Shared.Views.Options;
using Shared.Views.Ordering.Details;
using Shared.Views.Sending;
using Shared.Views.Totals;
using Shared.WebApi;
using Shared.WebApi.Objects;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace Shared.ViewModels.Ordering
{
    /// <summary>
    /// Subclasses change entry handling through the virtual hooks, such as createItemViewCellModel,
    /// findItem, instantiateItem, proceedWithFoundItem, performAdditionalInitialization,
    /// incrementItemQuantity and completeSearch, without rewriting performSearch.
    /// </summary>
    public class OrderViewModel : Base.BaseViewModel
    {
        #region batch delegates

        /// <summary>
        /// BatchBegin and BatchEnd are raised only around the clear-and-refill in OnItemDeleted, so
        /// a view can hold its updates until the list is rebuilt.
        /// </summary>
        public delegate void OnBatchBeginHandler();
        public OnBatchBeginHandler BatchBegin;

        public delegate void OnBatchEndHandler();
        public OnBatchEndHandler BatchEnd;

        #endregion
        #region lifecycle delegates

        /// <summary>
        /// Raised by the CameraScanVisible setter after its property notifications, with the new
        /// visibility.
        /// </summary>
        public Delegates.Delegates.OnCameraVisibilityDelegate CameraVisisbilityApplied;

        #endregion
        #region focus delegates

        /// <summary>
        /// FocusRequest is raised after a 250 ms delay in ViewAppearing and by completeSearch.
        /// FocusDismiss is raised when the camera opens.
        /// </summary>
        public FocusDelegates.OnFocusRequestedHandler FocusRequest;
        public FocusDelegates.OnFocusDismissedHandler FocusDismiss;

        #endregion

        #region properties

        /// <summary>
        /// Set once in the constructor. The parameter reader, factories, lookup handler, totals and
        /// header helpers are all built from it.
        /// </summary>
        protected Order order;
        protected ParameterReader parameterReader;
        protected Setup.SettingsReader settingsReader;
        /// <summary>
        /// Built lazily by SecondaryHeaderDisplayString and set back to null in ViewAppearing on
        /// each later appearance, so the header is rebuilt from the current order.
        /// </summary>
        protected OrderHeaderHelper header;

        /// <summary>
        /// Passed to ItemSorter by populateItemList and replaced by onSortSelected. The direction
        /// starts at the enum's default value, and the field starts at Modified.
        /// </summary>
        protected SortDirection currentSortDirection;
        protected SortField currentSortField = SortField.Modified;

        /// <summary>
        /// doneCanExecute asks it whether "keypad visible" is true. If no handler is attached, the
        /// keypad check is skipped.
        /// </summary>
        public Delegates.Delegates.OnQueryView QueryView;

        private AudioPlayer audioPlayer;
        private ItemViewCellFactory viewCellFactory;
        private ItemViewCellModelFactory viewCellModelFactory;

        /// <summary>
        /// Backing fields for the camera properties below. Their setters raise notifications only
        /// when the value actually changes.
        /// </summary>
        private bool allowCameraScanning;
        private bool cameraScanVisible;
        public delegate void OnCameraPauseChangedHandler(bool paused);
        public OnCameraPauseChangedHandler OnCameraPauseChanged;
        private bool cameraScanPaused;

        /// <summary>
        /// Cached by ScannerConfiguration. onCameraItemScanned reads this field directly, not
        /// through the property.
        /// </summary>
        private ScanConfiguration scanConfiguration;
        private DataTemplate dataTemplate;
        private ILookupHandler lookupHandler;

        /// <summary>
        /// Created lazily by TotalModel. populateItemList rebinds it only if it already exists.
        /// </summary>
        protected LiveTotalModel totalModel;

        /// <summary>
        /// The last row handled by performSearch. It is the quantity target for entry-as-quantity
        /// and the only rescan candidate with non-sequential multiple instances. It is reset by
        /// populateItemList and by OnItemDeleted.
        /// </summary>
        private ItemViewCellModel previousItem;
        /// <summary>
        /// Written in ViewDisappearing and read in ViewAppearing to reopen the camera.
        /// </summary>
        private bool cameraWasVisible;
        private bool keypadBeforeCamera;

        /// <summary>
        /// Created lazily on first use because it needs the order's parameter reader.
        /// </summary>
        protected AudioPlayer AudioPlayer
        {
            get
            {
                if (audioPlayer == null)
                {
                    audioPlayer = new AudioPlayer(settings, order.ParameterReader);
                }
                return audioPlayer;
            }
        }

        public override object PrintableObject => order;

        /// <summary>
        /// Precedence is HeaderLine1 in upper case, then the first customer's display name, then
        /// the base text. For example, a HeaderLine1 of "east dock" shows "EAST DOCK" even when
        /// customers exist.
        /// </summary>
        public override string PrimaryHeaderDisplayString
        {
            get
            {
                string header = parameterReader.HeaderLine1;
                if (!string.IsNullOrEmpty(header))
                {
                    return header.ToUpper();
                }
                if (order.Customers.Count > 0)
                {
                    return order.Customers[0].DisplayName;
                }
                return base.PrimaryHeaderDisplayString;
            }
        }

        public override string SecondaryHeaderDisplayString
        {
            // The helper is reused until ViewAppearing clears it. HasCustomHeader picks the custom
            // text over the order-type text.
            get
            {
                if (header == null)
                {
                    header = new OrderHeaderHelper(order);
                }

                if (parameterReader.HasCustomHeader)
                {
                    return header.CustomHeader;
                }

                return header.TypeHeader;
            }
        }

        public Color Backcolor => parameterReader.Backcolor;

        /// <summary>
        /// Only the exact value "numeric" gives a numeric keyboard. The SearchText setter uses the
        /// same check to strip non-digits.
        /// </summary>
        public virtual Keyboard KeyboardType
        {
            get
            {
                if (parameterReader.EntryKeypadType == "numeric")
                {
                    return Keyboard.Numeric;
                }
                return Keyboard.Default;
            }
        }

        /// <summary>
        /// Set by handleCameraStartup from device, permission, settings and parameter checks.
        /// </summary>
        public bool AllowCameraScanning
        {
            get => allowCameraScanning;
            set
            {
                if (allowCameraScanning != value)
                {
                    allowCameraScanning = value;
                    NotifyPropertyChanged("AllowCameraScanning");
                }
            }
        }

        public bool CameraScanVisible
        {
            get => cameraScanVisible;
            // On a change, opening the camera first dismisses entry focus. The two search bar
            // properties are re-raised because their getters read CameraScanVisible, and the
            // visibility callback runs last.
            set
            {
                if (cameraScanVisible != value)
                {
                    cameraScanVisible = value;

                    if (cameraScanVisible)
                    {
                        FocusDismiss?.Invoke();
                    }

                    NotifyPropertyChanged("CameraScanVisible");

                    NotifyPropertyChanged("SearchBarHeight");
                    NotifyPropertyChanged("SearchBarVisible");

                    CameraVisisbilityApplied?.Invoke(cameraScanVisible);
                }
            }
        }

        public bool CameraScanPaused
        {
            get
            {
                return cameraScanPaused;
            }
            // The pause callback runs before the property notification. Camera-triggered searches
            // set this to true for the length of the search.
            set
            {
                if (cameraScanPaused != value)
                {
                    cameraScanPaused = value;

                    OnCameraPauseChanged?.Invoke(CameraScanPaused);

                    NotifyPropertyChanged("CameraScanPaused");
                }
            }
        }

        /// <summary>
        /// Hidden once the order is sent, or when the parameter turns the base send button off.
        /// </summary>
        public bool IsBaseSendVisible
        {
            get
            {
                if (order.Sent)
                {
                    return false;
                }

                if (!parameterReader.ShowBaseSendButton)
                {
                    return false;
                }

                return true;
            }
        }

        public virtual bool IsBackVisible => true;
        public virtual string BackButtonText => parameterReader.CartBackButtonText;
        /// <summary>
        /// A back text of eight or more characters spans two columns. For example, "CONTINUE" (8)
        /// gives 2 and "BACK" (4) gives 1.
        /// </summary>
        public virtual double BackColumnSpan
        {
            get
            {
                if (BackButtonText.Length >= 8)
                {
                    return 2;
                }
                return 1;
            }
        }

        /// <summary>
        /// Also decides whether SEND is offered in the default slide-out menu.
        /// </summary>
        public bool IsSendAllowed
        {
            get
            {
                //no sending of temporary orders
                if (order.Temporary)
                {
                    return false;
                }

                //no sending of sent orders
                if (order.Sent)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// SearchBarHeight reads this, so a locked or sent order, or an open camera, collapses the
        /// bar.
        /// </summary>
        public bool SearchBarVisible
        {
            get
            {
                if (order.Locked)
                {
                    return false;
                }

                if (order.Sent)
                {
                    return false;
                }

                if (CameraScanVisible)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Camera open: a height above 1 is used as absolute units, and 1 or less is a fraction of
        /// the display height. 0 or less defaults to 0.33, and a non-positive result falls back to
        /// 180. For example, 0.5 on a 1280 display gives 640.
        /// </summary>
        public double SearchBarHeight
        {
            get
            {
                if (CameraScanVisible)
                {
                    //taller than one means it's absolute, if one or less its percentagel
                    if (ScannerConfiguration.ScannerWindowHeight > 1.0f)
                    {
                        return ScannerConfiguration.ScannerWindowHeight;
                    }

                    float percentage = ScannerConfiguration.ScannerWindowHeight;
                    if (percentage <= 0.0f)
                    {
                        percentage = 0.33f;
                    }
                    var calculatedHeight = DependencyService.Get<IDevice>().DisplayHeight * percentage;
                    if (calculatedHeight <= 0)
                    {
                        calculatedHeight = 180;
                    }
                    return calculatedHeight;
                }

                // With the camera closed, a hidden bar gets height 0 and a visible one a fixed 60.
                if (!SearchBarVisible)
                {
                    return 0;
                }

                return 60;
            }
        }

        /// <summary>
        /// Read once from the order and cached for the life of the view model, so SearchBarHeight
        /// and camera timing use the same values.
        /// </summary>
        public ScanConfiguration ScannerConfiguration
        {
            get
            {
                if (scanConfiguration == null)
                {
                    scanConfiguration = ScanConfiguration.Get(order);
                }
                return scanConfiguration;
            }
        }

        /// <summary>
        /// These mirror order flags and feed the Alert and Warning marks on the instructions menu
        /// entry. The instruction view's OnDone re-raises them.
        /// </summary>
        public bool HasRequirements => order.Incomplete;
        public bool HasWarning => order.Warnings;

        /// <summary>
        /// A new collection is built on every read. A change in order state shows in the menu only
        /// after HamburgerMenuItems is re-notified, as the instruction view's OnDone does.
        /// </summary>
        public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
        {
            get
            {
                var hmMenuItems = new ObservableCollection<HamburgerMenuItem>();
                var rawValue = order.ParameterReader.Cart3BarOptions;
                // With no custom option string, a default menu is built. Entries with empty text
                // are placed between groups.
                if (string.IsNullOrEmpty(rawValue))
                {
                    hmMenuItems.Add(new HamburgerMenuItem("HOME", ""));
                    if (ShowDoneInSlideout)
                    {
                        hmMenuItems.Add(new HamburgerMenuItem("DONE", ""));
                    }

                    if (IsSendAllowed)
                    {
                        hmMenuItems.Add(new HamburgerMenuItem("SEND", ""));
                    }
                    hmMenuItems.Add(new HamburgerMenuItem("", ""));
                    hmMenuItems.Add(new HamburgerMenuItem("SORT BY", ""));
                    if (!order.Temporary)
                    {
                        hmMenuItems.Add(new HamburgerMenuItem("TOTALS", ""));
                    }
                    // The instructions entry appears only when the order has instructions. It
                    // carries the requirement and warning flags.
                    if (order.Instructions.Count > 0)
                    {
                        hmMenuItems.Add(new HamburgerMenuItem(parameterReader.LabelOrderMeta, "instructions")
                        {
                            Alert = HasRequirements,
                            Warning = HasWarning
                        });
                    }
                    // Lists, search and favorites are offered only for orders that are neither
                    // sent nor locked and whose parameters allow them. Lists and search also need
                    // a non-empty label from settings.
                    if (!order.Sent && !order.Locked && parameterReader.AllowLists && !string.IsNullOrEmpty(settingsReader.LabelLists))
                    {
                        hmMenuItems.Add(new HamburgerMenuItem(settingsReader.LabelLists, "lists"));
                    }
                    if (!order.Sent && !order.Locked && parameterReader.AllowSearch && !string.IsNullOrEmpty(settingsReader.LabelSearch))
                    {
                        hmMenuItems.Add(new HamburgerMenuItem(settingsReader.LabelSearch, "search"));
                    }
                    if (!order.Sent && !order.Locked && parameterReader.AllowFavorites)
                    {
                        hmMenuItems.Add(new HamburgerMenuItem("FAVORITES", ""));
                    }
                    hmMenuItems.Add(new HamburgerMenuItem("", ""));
                    // Delete is withheld from sent, locked and temporary orders.
                    if (!order.Sent && !order.Locked && !order.Temporary)
                    {
                        hmMenuItems.Add(new HamburgerMenuItem("DELETE", ""));
                        hmMenuItems.Add(new HamburgerMenuItem("", ""));
                    }
                    // Each printing entry is controlled by its own parameter. PRINT SETUP appears
                    // if any printing is enabled.
                    if (parameterReader.EnableLabelPrinting)
                    {
                        hmMenuItems.Add(new HamburgerMenuItem("PRINT TAGS", ""));
                    }
                    if (parameterReader.EnableReceiptPrinting)
                    {
                        hmMenuItems.Add(new HamburgerMenuItem("PRINT RECEIPT", ""));
                    }
                    hmMenuItems.Add(new HamburgerMenuItem("", ""));
                    if (parameterReader.EnableAnyPrinting)
                    {
                        hmMenuItems.Add(new HamburgerMenuItem("PRINT SETUP", ""));
                    }
                    // The camera setup entry depends on the global settings, not on order
                    // parameters.
                    if (settingsReader.AllowCameraScanConfig)
                    {
                        hmMenuItems.Add(new HamburgerMenuItem("CAMERA SCANNER SETUP", ""));
                        hmMenuItems.Add(new HamburgerMenuItem("", ""));
                    }
                    hmMenuItems.Add(new HamburgerMenuItem("USER SETUP", ""));
                    hmMenuItems.Add(new HamburgerMenuItem("HELP", ""));
                    hmMenuItems.Add(new HamburgerMenuItem("REPORT A PROBLEM", ""));
                }
                else
                {
                    // A custom option string is a comma list of "text" or "text:secondary"
                    // entries. Only the first two colon parts are used, so "A:b:c" yields "A" and
                    // "b".
                    var components = rawValue.Split(new char[] { ',' });
                    // For example, "HOME,TOTALS:totals" gives the entries ("HOME", "") and
                    // ("TOTALS", "totals").
                    foreach (var item in components)
                    {
                        var text = "";
                        var secondaryText = "";
                        if (item.Contains(':'))
                        {
                            text = item.Split(new char[] { ':' })[0];
                            secondaryText = item.Split(new char[] { ':' })[1];
                        }
                        else
                        {
                            text = item;
                        }
                        hmMenuItems.Add(new HamburgerMenuItem(text, secondaryText));
                    }
                }

                // The human-readable id line is appended in both the default and custom menus.
                if (order != null)
                {
                    hmMenuItems.Add(new HamburgerMenuItem("", ""));
                    hmMenuItems.Add(new HamburgerMenuItem("HRID: " + order.HumanRedableId, ""));
                }


                return hmMenuItems;
            }
        }

        public override Order CurrentOrder => order;

        public virtual double ItemTileHeight => parameterReader.TileHeight;

        /// <summary>
        /// The template is created once. Each cell the list realizes is created through
        /// viewCellFactory.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get
            {
                if (dataTemplate == null)
                {
                    dataTemplate = new DataTemplate(() => viewCellFactory.Create());
                }

                return dataTemplate;
            }
        }

        /// <summary>
        /// Created once per view model. QueuedLookup picks background lookup over an immediate one,
        /// and later changes to the parameter are not picked up.
        /// </summary>
        protected virtual ILookupHandler LookupHandler
        {
            get
            {
                if (lookupHandler == null)
                {
                    if (parameterReader.QueuedLookup)
                    {
                        lookupHandler = new QueuedLookupHandler(order, settings);
                    }
                    else
                    {
                        lookupHandler = new InstantLookupHandler(navigation, order, settings);
                    }
                }
                return lookupHandler;
            }
        }

        /// <summary>
        /// Created on first read so the totals bind to this order. populateItemList rebinds it
        /// after every rebuild.
        /// </summary>
        public virtual LiveTotalModel TotalModel
        {
            get
            {
                if (totalModel == null)
                {
                    totalModel = new LiveTotalModel(order);
                }
                return totalModel;
            }
        }

        #endregion
        #region search bar

        /// <summary>
        /// Backing field for SearchText. getSearchValue clears it directly so the setter's
        /// filtering is skipped.
        /// </summary>
        String searchText = "";
        public String SearchText
        {
            get
            {
                return searchText;
            }
            // Setter rules. InputStartTime resets only when the previous text was empty, so it
            // marks the first keystroke. Numeric keypads keep digits only, and leading CR and LF
            // are stripped. A change is raised only when filtering altered the value, so the bound
            // entry shows the cleaned text.
            set
            {
                if (searchText != value)
                {
                    if (string.IsNullOrEmpty(searchText))
                    {
                        InputStartTime = DateTime.Now;
                    }

                    String val = value;

                    // For example, with a numeric keypad "12a3" becomes "123". Any non-digit,
                    // including CR and LF, is removed here.
                    if (parameterReader.EntryKeypadType == "numeric" && !string.IsNullOrEmpty(val))
                    {
                        string numericsOnly = "";
                        for (int i = 0; i < val.Length; i++)
                        {
                            char c = val[i];
                            if (c >= '0' && c <= '9')
                            {
                                numericsOnly += c;
                            }
                        }
                        val = numericsOnly;
                    }

                    // Only leading CR and LF are trimmed here. For example, "\r\n0456" becomes
                    // "0456". Line breaks and tabs elsewhere are removed later by
                    // removeNonEntryCharacters.
                    while (val.StartsWith("\r") || val.StartsWith("\n"))
                    {
                        val = val.Substring(1);
                    }

                    searchText = val;

                    if (searchText != value)
                    {
                        NotifyPropertyChanged("SearchText");
                    }
                }
            }
        }

        /// <summary>
        /// Removes every CR, LF and tab wherever it appears. For example, "01\t23\r" becomes
        /// "0123". Applied to the value that getSearchValue returns.
        /// </summary>
        string removeNonEntryCharacters(string input)
        {
            return input.Replace("\r", "").Replace("\n", "").Replace("\t", "");
        }

        /// <summary>
        /// False here, so the default menu has no DONE entry. Subclasses override it to add one,
        /// which SlideoutAction then routes to DoneCommand.
        /// </summary>
        public virtual bool ShowDoneInSlideout
        {
            get
            {
                return false;
            }
        }

        public virtual bool ShowDoneButton => true;
        /// <summary>
        /// The image is loaded from the embedded resources by name, passing no assembly. The text
        /// comes from the CartSendButtonText parameter.
        /// </summary>
        public virtual ImageSource DoneImage => ImageSource.FromResource("Shared.Resources.Images.circle_send.png", (System.Reflection.Assembly)null);
        public virtual string DoneText => parameterReader.CartSendButtonText;

        #endregion
        #region commands

        /// <summary>
        /// All commands are created in the constructor. The number passed to each TapCommand is the
        /// same interval argument that TextDoneCommand uses with a smaller value.
        /// </summary>
        public TapCommand CameraCommand { get; set; }
        public TapCommand CameraInactiveCommand { get; set; }
        public Command CameraValueScanned { get; set; }
        public TapCommand CameraCloseCommand { get; set; }
        public TapCommand SearchCommand { get; set; }
        public TapCommand TextDoneCommand { get; set; }
        public TapCommand DoneCommand { get; set; }
        public TapCommand ShortcutCommand { get; set; }
        public TapCommand ItemTappedCommand { get; set; }

        #endregion
        #region data members

        /// <summary>
        /// The bound list of rows. New and touched rows move to index 0. populateItemList and
        /// OnItemDeleted replace its contents.
        /// </summary>
        public ObservableCollection<ItemViewCellModel> Items { get; set; } = new ObservableCollection<ItemViewCellModel>();
        /// <summary>
        /// Holds at least three entries after construction. The constructor pads the list with
        /// blank shortcuts.
        /// </summary>
        public List<Shortcut> Shortcuts { get; set; } = new List<Shortcut>();

        #endregion
        #region constructors

        /// <summary>
        /// Pads shortcuts to at least three, so the bar always has three slots. Sent orders get
        /// only empty shortcuts.
        /// </summary>
        public OrderViewModel(INavigation navigation, Order order) : base(navigation)
        {
            // The parameter reader and both factories are built before anything below reads
            // parameters or creates rows.
            this.order = order;
            parameterReader = new ParameterReader(order.Parameters);
            settingsReader = new Setup.SettingsReader(settings);
            viewCellFactory = new ItemViewCellFactory(order);
            viewCellModelFactory = new ItemViewCellModelFactory(order);

            // Routes deletions raised by the order itself into this list, so their rows are
            // removed.
            order.OnItemDeleted = OnItemDeleted;

            if (!order.Sent)
            {
                foreach (var shortcut in order.Shortcuts)
                {
                    Shortcuts.Add(shortcut);
                }
            }

            // For example, an order with one shortcut gets two blank ones. A sent order gets three
            // blank ones.
            while (Shortcuts.Count < 3)
            {
                Shortcuts.Add(new Shortcut());
            }

            // Each command is wired to a method of this view model. SearchCommand, TextDoneCommand
            // and DoneCommand also get a can-execute check.
            CameraCommand = new TapCommand(cameraMethod, 1000);
            CameraInactiveCommand = new TapCommand(cameraInactiveMethod, 1000);
            CameraValueScanned = new Command(cameraValueScanned);
            CameraCloseCommand = new TapCommand(closeCameraMethod, 1000);
            ShortcutCommand = new TapCommand(shortcutMethod, 1000);
            SearchCommand = new TapCommand(searchMethod, searchCanExecute, 1000);
            // Same action as SearchCommand with a shorter repeat guard, for keyboard completion.
            TextDoneCommand = new TapCommand(searchMethod, searchCanExecute, 100);
            ItemTappedCommand = new TapCommand(itemTappedMethod, 1000);
            DoneCommand = new TapCommand(doneMethod, doneCanExecute, 1000);

            // With queued lookup, items still lacking details from an earlier session are queued
            // again for background lookup.
            if (parameterReader.QueuedLookup)
            {
                foreach (var orderItem in order.All().FindAll(x => x.Details == null))
                {
                    BackgroundTaskHandler.Enqueue(new ItemLookupTask(settings, order, orderItem, 0));
                }
            }

            // The list is built before the reader is enabled, so the first scan sees the existing
            // rows.
            populateItemList();

            // The hardware reader is enabled once the list is built. performSearch disables it
            // during each search.
            scanner.EnableReader();
        }

        #endregion
        #region item handling methods

        /// <summary>
        /// Each row gets onActionClicked as its tile-action callback. Subclasses override this to
        /// create other row models.
        /// </summary>
        protected virtual ItemViewCellModel createItemViewCellModel(Item item)
        {
            return viewCellModelFactory.Create(item, onActionClicked, true);
        }

        /// <summary>
        /// May include deleted items. populateItemList and BackMethod check the Deleted flag
        /// themselves.
        /// </summary>
        protected virtual List<Item> getAllItemsInOrder()
        {
            return order.All();
        }

        /// <summary>
        /// The tile action is handed to ItemActionHelper, with populateItemList as its callback so
        /// the list can be rebuilt afterwards.
        /// </summary>
        async void onActionClicked(Item item, TileActionViewModel model)
        {
            ItemActionHelper itemActionHelper = new ItemActionHelper();
            itemActionHelper.ShowItems(navigation, settings, order, item, model, populateItemList);
        }

        /// <summary>
        /// Rebuilds the list from the order, skipping deleted items, in the current sort. It clears
        /// previousItem, so entry-as-quantity cannot target a stale row.
        /// </summary>
        protected void populateItemList()
        {
            previousItem = null;

            Items.Clear();

            var itemsInOrder = getAllItemsInOrder();
            // The sort runs on the full item list before deleted items are filtered out. The
            // ordering comes from ItemSorter with the current field and direction.
            itemsInOrder.Sort(new ItemSorter(currentSortField, currentSortDirection));
            foreach (Item item in itemsInOrder)
            {
                if (!item.Deleted)
                {
                    ItemViewCellModel viewModel = createItemViewCellModel(item);
                    // Every row shares this view model's tap command, and its delete callback
                    // leads back to OnItemDeleted.
                    viewModel.ItemTappedCommand = ItemTappedCommand;
                    viewModel.OnItemDeleted = (Item _item) => OnItemDeleted(_item);
                    Items.Add(viewModel);
                }
            }

            // Skipped when TotalModel has never been read.
            if (totalModel != null)
            {
                totalModel.Rebind();
            }
        }

        #endregion
        #region page lifecycle handling methods

        /// <summary>
        /// Reopens the camera if it was visible when the page disappeared, and resets the cached
        /// header so changes made on other pages show.
        /// </summary>
        public override void ViewAppearing(bool firstApperance)
        {
            base.ViewAppearing(firstApperance);

            // handleCameraStartup is async void and is not awaited, so the rest of this method
            // runs before its permission check finishes.
            handleCameraStartup();

            // With EntryKeypadPopup, focus is requested on the main thread after 250 ms.
            if (parameterReader.EntryKeypadPopup)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Task.Delay(250);
                    FocusRequest?.Invoke();
                });
            }

            if (!firstApperance)
            {
                header = null;
                NotifyPropertyChanged("SecondaryHeaderDisplayString");
            }

            // A pause left over from before the page disappeared is cleared, so scanning resumes.
            if (CameraScanPaused)
            {
                CameraScanPaused = false;
            }

            if (cameraWasVisible)
            {
                CameraScanVisible = true;
            }
        }

        /// <summary>
        /// Closes the camera while away and remembers its state for ViewAppearing.
        /// </summary>
        public override void ViewDisappearing()
        {
            cameraWasVisible = CameraScanVisible;
            CameraScanVisible = false;
            base.ViewDisappearing();
        }

        /// <summary>
        /// On platforms other than iOS, camera scanning also requires camera hardware and an
        /// already granted permission. No permission request is made here. Any exception leaves
        /// AllowCameraScanning unchanged.
        /// </summary>
        async void handleCameraStartup()
        {
            try
            {
                // iOS skips the hardware and permission checks and goes straight to the settings
                // and parameter checks.
                if (Device.RuntimePlatform != Device.iOS)
                {
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        AllowCameraScanning = false;
                        return;
                    }

                    PermissionStatus cameraPermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                    if (cameraPermission != PermissionStatus.Granted)
                    {
                        AllowCameraScanning = false;
                        return;
                    }
                }

                // Scanning is allowed only when both the global setting and the order parameter
                // enable it.
                if (!settingsReader.CameraScanEnabled)
                {
                    AllowCameraScanning = false;
                }
                else if (!parameterReader.CameraScanEnabled)
                {
                    AllowCameraScanning = false;
                }
                else
                {
                    AllowCameraScanning = true;
                }

                // With PopUpCamera, the camera opens at once through CameraCommand, but only if
                // the command can execute.
                if (AllowCameraScanning && parameterReader.PopUpCamera && CameraCommand.CanExecute(null))
                {
                    CameraCommand.Execute(null);
                }
            }
            catch
            {
                //nuthin'
            }
        }

        /// <summary>
        /// The selection text is lower-cased, so "SORT BY" matches "sort by". Selections with no
        /// branch here go to the base class.
        /// </summary>
        public override async Task SlideoutAction(object obj)
        {
            var selection = obj.ToString().ToLower();
            if (selection.ToLower() == "send")
            {
                // Send is guarded by doneCanExecute, as the done button is, so it is ignored while
                // the keypad is visible or the list is empty.
                if (doneCanExecute())
                {
                    doneMethod();
                }
            }
            else if (selection.ToLower() == "delete")
            {
                // On the dashboard home screen, only the items are deleted and the order record is
                // kept. Otherwise the whole order is flagged deleted.
                if (await Application.Current.MainPage.DisplayAlert("Delete?", "Are you sure you want to delete this entire order?", "Yes", "No"))
                {
                    if (settingsReader.HomeScreen == "dashboard")
                    {
                        foreach (var item in Items)
                        {
                            item.Item.Deleted = true;
                            item.Item.Save(true);
                        }
                    }
                    else
                    {
                        order.Deleted = true;
                        order.Save(true);
                    }
                    // BackMethod leaves the page: one page back on the dashboard home screen,
                    // otherwise back to the root.
                    BackMethod();
                }
            }
            else if (selection.ToLower() == "totals")
            {
                // The totals page is pushed without animation. The list is not rebuilt on return.
                OrderTotalView page = new OrderTotalView(order);
                await navigation.PushAsync(page, false);
            }
            else if (selection.ToLower() == "instructions")
            {
                InstructionView instructionView = new InstructionView(order);
                // Instruction edits can change the requirement and warning flags, so both flags
                // and the menu are re-raised when the view finishes.
                instructionView.OnDone = (_obj) =>
                {
                    NotifyPropertyChanged("HasRequirements");
                    NotifyPropertyChanged("HasWarning");
                    NotifyPropertyChanged("HamburgerMenuItems");
                };
                await navigation.PushAsync(instructionView, false);
            }
            else if (selection.ToLower() == "search")
            {
                // BrowseSearch picks the browse view over the list view. Both rebuild the list
                // when they return.
                if (order.ParameterReader.BrowseSearch)
                {
                    ItemBrowseSearchView browseSearchView = new ItemBrowseSearchView(order);
                    browseSearchView.OnDone = (o) =>
                    {
                        populateItemList();
                    };

                    await navigation.PushAsync(browseSearchView);
                }
                else
                {
                    SearchItemListView searchItem = new SearchItemListView(order);
                    searchItem.OnBack = () =>
                    {
                        populateItemList();
                    };
                    searchItem.OnDone = (o) =>
                    {
                        populateItemList();
                    };
                    await navigation.PushAsync(searchItem, false);
                }
            }
            else if (selection.ToLower() == "lists")
            {
                // The wait screen is shown while the top-level categories are fetched with an
                // empty category path. It is hidden after the category view is pushed.
                await ShowWaitScreen("retrieving lists...");

                //kick off a call to get the 1st level cats of the category set
                WebApiCategory wac = new WebApiCategory(settings);
                CategoryResponseRev categoryResponseRev = await wac.Get(settings.User, order, new List<Category>());

                OrderCategoryView popView = new OrderCategoryView(order, categoryResponseRev.CategorySet, categoryResponseRev.Categories);
                popView.OnBack = () =>
                {
                    populateItemList();
                };
                popView.OnDone = (o) =>
                {
                    populateItemList();
                };
                await navigation.PushAsync(popView, false);

                await HideWaitScreen();
            }
            else if (selection.ToLower() == "favorites")
            {
                await ShowWaitScreen("retrieving favorites...");
                // BrowseFavorites uses a keyword browse request. The browse view is pushed only
                // when the response has browsable items, but the wait screen is hidden either way.
                if (parameterReader.BrowseFavorites)
                {
                    // Assumes the order has at least one customer.
                    string customer = order.Customers[0].Number;
                    var filter = new Filter();
                    filter.Categories.Add(new Category() { ID = "M4.FAVORITES" });
                    var parameters = new BrowseRequestParameters();
                    parameters.Keywords.Add("M4.FAVORITES");

                    WebApiItem wai = new WebApiItem(settings);
                    ItemBrowseResponse ibr = await wai.Browse(settings.User, order, parameters);
                    if (ibr != null && ibr.BrowsableItems != null)
                    {
                        ItemBrowseView itemBrowseView = new ItemBrowseView(order, ibr.BrowsableItems);
                        itemBrowseView.OnDone = (o) =>
                        {
                            populateItemList();
                        };
                        await navigation.PushAsync(itemBrowseView, false);
                    }
                }
                else
                {
                    string customer = order.Customers[0].Number;
                    var filter = new Filter();
                    filter.Categories.Add(new Category() { ID = "M4.FAVORITES" });

                    // Stored favorites for the first customer supply the item numbers for a server
                    // search. The results are then filtered against the stored flags.
                    Repository<Favorite> repository = new Repository<Favorite>();
                    List<Favorite> favorites = repository.Get(x => x.Customer == customer);
                    foreach (var favorite in favorites)
                    {
                        filter.Items.Add(favorite.Item);
                    }

                    WebApiItem wai = new WebApiItem(settings);
                    ItemSearchResponseRev isr = await wai.Search(settings.User, order, filter);
                    // Walks backward so RemoveAt does not shift indexes still to be visited.
                    // Results with a stored favorite flagged off are removed, and results with no
                    // stored favorite are kept.
                    for (int i = isr.ItemDetails.Count - 1; i >= 0; i--)
                    {
                        ItemDetail itemDetail = isr.ItemDetails[i];
                        var match = favorites.FirstOrDefault(x => x.Item == itemDetail.Number);
                        if (match != null)
                        {
                            if (!match.IsFavorite)
                            {
                                isr.ItemDetails.RemoveAt(i);
                            }
                        }
                    }
                    FavoriteItemListView itemList = new FavoriteItemListView(order, isr.ItemSetDisplay, isr.ItemDetails);
                    itemList.OnDone = (o) =>
                    {
                        populateItemList();
                    };
                    await navigation.PushAsync(itemList, false);
                }
                await HideWaitScreen();
            }
            else if (selection.ToLower() == "sort by")
            {
                // The popup reports the chosen field and direction through onSortSelected, which
                // rebuilds the list.
                OrderSortPopup orderSortPopup = new OrderSortPopup(currentSortField, currentSortDirection, onSortSelected);
                PopupNavigation.Instance.PushAsync(orderSortPopup);
            }
            else if (selection.ToLower() == "done")
            {
                // Runs DoneCommand directly, as the DONE menu entry does.
                DoneCommand.Execute(null);
            }
            else
            {
                base.SlideoutAction(obj);
            }
        }

        /// <summary>
        /// Stores the new sort and rebuilds the list so the order takes effect at once.
        /// </summary>
        private void onSortSelected(SortField sortField, SortDirection sortDirection)
        {
            currentSortField = sortField;
            currentSortDirection = sortDirection;
            populateItemList();
        }

        #endregion
        #region search bar methods

        /// <summary>
        /// UPC-E0 codes are expanded to their full form so they can match stored numbers and UPCs.
        /// Other values are returned unchanged. Subclasses may add more parsing.
        /// </summary>
        protected virtual string performTypeSpecificParsing(string input)
        {
            if (Barcode.IsUPCE0(input))
            {
                input = Barcode.ExpandUPCE0(input);
            }

            return input;
        }

        /// <summary>
        /// With non-sequential multiple instances, only a repeat of the immediately previous item
        /// counts as a rescan, and the match is on the exact raw item number. Any other value
        /// returns null so a new row is added.
        /// </summary>
        protected virtual ItemViewCellModel findItem(string value)
        {
            if (parameterReader.AllowMultipleItemInstancesNonSequential && previousItem != null)
            {
                if (previousItem.Item.Number == value)
                {
                    return previousItem;
                }
                else
                {
                    return null;
                }
            }

            // Both the raw value and the UPC-E-expanded form are compared, so an item stored under
            // either form matches.
            string originalValue = value;
            value = performTypeSpecificParsing(value);

            ItemViewCellModel found = null;
            // Rows are checked from the top of the list, so the most recently active matching row
            // wins. For each row the order is: number, then search keys, then UPC1 to UPC3, then
            // UPC4.
            foreach (var cell in Items)
            {
                if (cell.Item != null)
                {
                    var item = cell.Item;
                    if (!item.Deleted)
                    {
                        if (item.Number == value || item.Number == originalValue)
                        {
                            return cell;
                        }

                        // Only the parsed value is checked against the search keys, not the
                        // original one.
                        if (item.ContainsSearchKey(value))
                        {
                            return cell;
                        }

                        if (item.Details != null)
                        {
                            if (item.Details.UPC1 == value || item.Details.UPC1 == originalValue)
                            {
                                return cell;
                            }
                            if (item.Details.UPC2 == value || item.Details.UPC2 == originalValue)
                            {
                                return cell;
                            }
                            if (item.Details.UPC3 == value || item.Details.UPC3 == originalValue)
                            {
                                return cell;
                            }
                            // UPC4 is matched by substring, unlike UPC1 to UPC3, which need an
                            // exact match. This also means UPC4 must not be null when Details is
                            // set.
                            if (item.Details.UPC4.Contains(value))
                            {
                                return cell;
                            }
                        }
                    }
                }
            }

            // Reached only when no undeleted row matches, and gives null so the caller adds a new
            // row.
            return found;
        }

        /// <summary>
        /// Empty hook, called before the new item is added to the order.
        /// </summary>
        protected virtual void performAdditionalInitialization(Item item)
        {

        }

        /// <summary>
        /// The item is added to the order before its row is created. The row is inserted at index
        /// 0, so the newest entry shows first.
        /// </summary>
        protected virtual ItemViewCellModel instantiateItem(string value)
        {
            Item itemToAdd = new Item(order, value);
            performAdditionalInitialization(itemToAdd);

            order.Add(itemToAdd);

            ItemViewCellModel viewCellModelCreated = createItemViewCellModel(itemToAdd);
            viewCellModelCreated.ItemTappedCommand = ItemTappedCommand;
            viewCellModelCreated.OnItemDeleted = _item => OnItemDeleted(_item);
            Items.Insert(0, viewCellModelCreated);

            return viewCellModelCreated;
        }

        /// <summary>
        /// Returns true by default. item is null when no existing row matched.
        /// </summary>
        protected virtual bool proceedWithFoundItem(string value, Item item)
        {
            return true;
        }

        /// <summary>
        /// RescanQtyHandling picks which counter a rescan bumps. "nothing" leaves values alone, and
        /// any unknown or empty value falls back to incrementItemQuantity.
        /// </summary>
        private void handleItemRescan(Item item, ItemViewCellModel viewCellModel, string scannedvalue)
        {
            // The switch is case-sensitive. For example, "QTY" matches no case and falls to
            // incrementItemQuantity, which by default also increments Qty.
            string rescanQtyHandling = parameterReader.RescanQtyHandling;
            switch (rescanQtyHandling)
            {
                case "qty":
                    item.Qty++;
                    break;
                case "uom1":
                    item.UOM1OnHand++;
                    break;
                case "uom2":
                    item.UOM2OnHand++;
                    break;
                case "par":
                    item.PAR++;
                    break;
                case "onhand":
                    item.QtyOnHand++;
                    break;
                // "byupc" bumps UOM1 when the scan matches UPC1 and UOM2 for any other code. A
                // negative count is reset to 0 first, so a rescan always leaves the count at 1 or
                // more.
                case "byupc":
                    {
                        // A UPC-E0 scan is expanded first, so it can match a UPC1 stored in full
                        // form. For example, a UOM1OnHand of -2 becomes 0 and then 1.
                        if (Barcode.IsUPCE0(scannedvalue))
                        {
                            scannedvalue = Barcode.ExpandUPCE0(scannedvalue);
                        }
                        if (item.Details != null && scannedvalue == item.Details.UPC1)
                        {
                            if (item.UOM1OnHand < 0)
                            {
                                item.UOM1OnHand = 0;
                            }
                            item.UOM1OnHand++;
                        }
                        else
                        {
                            if (item.UOM2OnHand < 0)
                            {
                                item.UOM2OnHand = 0;
                            }
                            item.UOM2OnHand++;
                        }
                    }
                    break;
                case "nothing":
                    break;
                default:
                    incrementItemQuantity(item, viewCellModel, scannedvalue);
                    break;
            }
            // Runs for every branch, including "nothing", so a rescanned row always refreshes and
            // jumps to the top.
            viewCellModel.NotifyInputPropertiesChanged();
            moveItemCellToTop(viewCellModel);
        }

        /// <summary>
        /// Default rescan action: one more unit of Qty. Subclasses override it for other counting
        /// rules.
        /// </summary>
        protected virtual void incrementItemQuantity(Item item, ItemViewCellModel viewCellModel, string scannedvalue)
        {
            item.Qty++;
        }

        /// <summary>
        /// The action text is lower-cased before matching. Actions with no case here do nothing.
        /// </summary>
        protected virtual async void shortcutMethod(object obj)
        {
            if (obj == null)
            {
                return;
            }
            Shortcut shortcut = obj as Shortcut;
            string action = shortcut.Action.ToLower();
            switch (action)
            {
                case "lists":
                    await ShowWaitScreen("retrieving lists...");

                    List<Category> sequence = new List<Category>();
                    // Category IDs from the shortcut form the category path that the request
                    // starts from. Without parameters the path is empty, as in the slide-out lists
                    // entry.
                    if (shortcut.ShortcutParameters != null)
                    {
                        foreach (var item in shortcut.ShortcutParameters.Category)
                        {
                            sequence.Add(new Category() { ID = item });
                        }
                    }

                    //kick off a call to get the 1st level cats of the category set
                    WebApiCategory wac = new WebApiCategory(settings);
                    CategoryResponseRev categoryResponseRev = await wac.Get(settings.User, order, sequence);

                    OrderCategoryView popView = new OrderCategoryView(order, categoryResponseRev.CategorySet, categoryResponseRev.Categories, sequence);
                    popView.OnBack = () =>
                    {
                        populateItemList();
                    };
                    popView.OnDone = (o) =>
                    {
                        populateItemList();
                    };
                    await navigation.PushAsync(popView, false);

                    await HideWaitScreen();


                    break;
                case "items":
                    await ShowWaitScreen("retrieving " + shortcut.Label.ToLower() + "...");

                    // No categories means nothing is fetched: the wait screen is hidden and the
                    // shortcut ends. Otherwise the last category names the page, and returning
                    // from it rebuilds the list.
                    List<Category> categories = new List<Category>();
                    foreach (var item in shortcut.ShortcutParameters.Category)
                    {
                        categories.Add(new Category() { ID = item });
                    }
                    if (categories.Count == 0)
                    {
                        await HideWaitScreen();
                        break;
                    }
                    int numberOfCategories = categories.Count;
                    var filter = new Filter(categories);

                    WebApiItem wai = new WebApiItem(settings);
                    ItemSearchResponseRev isrr = await wai.Search(settings.User, order, filter);

                    ContentPage page = ItemListViewFactory.Category(order, categories.Last(), filter, isrr.ItemSetDisplay, isrr.ItemDetails,
                        (o) =>
                        {
                            populateItemList();
                        }, null);

                    await navigation.PushAsync(page, false);
                    await HideWaitScreen();

                    break;
                case "instructions":
                case "meta":
                    {
                        await ShowWaitScreen(shortcut.Label + " ...");

                        // An empty instruction key opens the full instruction view. Otherwise only
                        // the instruction with that key is shown, and if there is no match or no
                        // view for it, nothing is pushed.
                        var metaKey = shortcut.ShortcutParameters.Instruction;
                        if (string.IsNullOrEmpty(metaKey))
                        {
                            InstructionView instructionView = new InstructionView(order);
                            await navigation.PushAsync(instructionView, false);
                        }
                        else
                        {
                            Instruction instruction = order.Instructions.FirstOrDefault(x => x.Key == metaKey);
                            if (instruction != null)
                            {
                                InstructionViewFactory instructionViewFactory = new InstructionViewFactory();
                                IInstructionView instructionView = instructionViewFactory.Create(order, instruction, false);
                                if (instructionView != null)
                                {
                                    await navigation.PushAsync(instructionView.Page, false);
                                }
                            }
                        }

                        await HideWaitScreen();
                    }
                    break;
                // These actions are passed to SlideoutAction without being awaited. "home" has no
                // branch there, so it reaches the base class.
                case "search":
                    SlideoutAction("search");
                    break;
                case "favorites":
                    SlideoutAction("favorites");
                    break;
                case "home":
                    SlideoutAction("home");
                    break;
            }
        }

        /// <summary>
        /// Sending is blocked while the keypad is visible or when the list has no rows.
        /// </summary>
        protected virtual bool doneCanExecute()
        {
            if (QueryView != null && QueryView.Invoke("keypad visible"))
            {
                return false;
            }
            if (Items.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// On the dashboard home screen, only this order is sent, and the list is rebuilt
        /// afterwards. Otherwise the select view gets every unsent header, this order and the
        /// current top page.
        /// </summary>
        protected virtual async void doneMethod()
        {
            if (settingsReader.HomeScreen == "dashboard")
            {
                SendSingleView sendView = new SendSingleView(order, populateItemList);
                await navigation.PushAsync(sendView, false);
            }
            else
            {
                SelectView page = new SelectView(HeaderContainer.All.FindAll(x => !x.Sent), order, navigation.NavigationStack.Last());
                await navigation.PushAsync(page, false);
            }
        }

        async void onActionSelectedHandler(Header header, OptionAction action)
        {
        }

        /// <summary>
        /// The camera commands only set CameraScanVisible. Its setter does the focus, layout and
        /// callback work.
        /// </summary>
        public void cameraInactiveMethod()
        {
            CameraScanVisible = false;
        }

        protected virtual async void cameraMethod()
        {
            CameraScanVisible = true;
        }

        protected virtual void closeCameraMethod()
        {
            CameraScanVisible = false;
        }

        /// <summary>
        /// Pauses the camera while the search runs. If the search took less than
        /// MillisBetweenCapture, it then waits the full interval, not just the remainder, to block
        /// an immediate double capture. It uses the scanConfiguration field directly, so
        /// ScannerConfiguration must already have been read.
        /// </summary>
        public async Task<ItemViewCellModel> onCameraItemScanned(string value)
        {
            // Setting SearchText runs the setter's filtering. For example, with
            // MillisBetweenCapture at 1500 and a 400 ms search, the delay is 1500 ms, so the
            // camera resumes about 1900 ms after the scan.
            SearchText = value;
            DateTime start = DateTime.Now;
            CameraScanPaused = true;
            ItemViewCellModel model = await performSearch(true);
            DateTime end = DateTime.Now;
            var diff = end.Subtract(start);
            if (scanConfiguration.MillisBetweenCapture - diff.TotalMilliseconds > 0)
            {
                await Task.Delay(scanConfiguration.MillisBetweenCapture);
            }

            CameraScanPaused = false;

            return model;
        }

        /// <summary>
        /// Same flow as onCameraItemScanned, but with no delay between captures. The scan result's
        /// Value becomes the search text.
        /// </summary>
        public async void cameraValueScanned(object obj)
        {
            if (obj == null)
            {
                return;
            }

            CameraScan.ScanResult result = obj as CameraScan.ScanResult;
            SearchText = result.Value;
            CameraScanPaused = true;
            await performSearch(true);
            CameraScanPaused = false;
        }

        private void onCameraClosing(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns the time since the first character was entered, which the lookup uses to tell
        /// scans from typing. The backing field is cleared directly so the SearchText setter's
        /// filtering and the start-time reset are bypassed.
        /// </summary>
        private string getSearchValue(out double millis)
        {
            // For example, with the first character typed at 10:00:00.000 and the search run at
            // 10:00:00.120, millis is 120.
            TimeSpan difference = DateTime.Now.Subtract(InputStartTime);
            millis = difference.TotalMilliseconds;

            string value = SearchText;
            searchText = "";
            NotifyPropertyChanged("SearchText");

            return removeNonEntryCharacters(value);
        }

        /// <summary>
        /// Search needs an unsent order and some text. TextDoneCommand and SearchCommand share this
        /// check.
        /// </summary>
        bool searchCanExecute()
        {
            if (order.Sent)
            {
                return false;
            }

            if (string.IsNullOrEmpty(SearchText))
            {
                return false;
            }

            return true;
        }

        #endregion
        #region search method

        /// <summary>
        /// Typed entries pass false, so they are not logged to the scan tracker. The task is not
        /// awaited.
        /// </summary>
        void searchMethod()
        {
            performSearch(false);
        }

        /// <summary>
        /// Core entry path for typed and scanned values. The reader is disabled first and
        /// re-enabled after a 250 ms delay by completeSearch or enableReader, so every exit that
        /// should resume scanning must go through one of them. The empty-value return calls
        /// enableReader directly.
        /// </summary>
        private async Task<ItemViewCellModel> performSearch(bool scanned)
        {
            scanner.DisableReader();

            double milliseconds = 0;
            string value = getSearchValue(out milliseconds);
            if (string.IsNullOrEmpty(value))
            {
                enableReader();
                return null;
            }

            //INPUT AS QUANTITY SETTING, where the previous thing scanned will receive the first thing we scan
            if (previousItem != null && value.Length <= parameterReader.EntryAsQtyLength && Check.IsInt32(value))
            {
                if (scanned)
                {
                    // A scanned quantity is logged against the previous item, not against the
                    // entered number.
                    tracker.Log(previousItem.Item);
                }

                previousItem.Item.Qty = Change.ToInt32(value);
                previousItem.Item.Save(true);
                previousItem.NotifyInputPropertiesChanged();
                completeSearch(previousItem.Item);
                return null;
            }
            else
            {

                // When multiple instances are allowed, no lookup is done, so every entry creates a
                // new row even if the same code is already in the list.
                ItemViewCellModel itemViewCell = parameterReader.AllowMultipleItemInstances ? null : findItem(value);
                Item item = itemViewCell?.Item;

                // Subclasses can veto handling here. The search still completes so focus and the
                // reader are restored.
                if (!proceedWithFoundItem(value, item))
                {
                    completeSearch(item);
                    return itemViewCell;
                }

                bool rescanned = false;
                //add if it didn't exist
                if (item == null)
                {
                    itemViewCell = instantiateItem(value);
                    item = itemViewCell.Item;                  
                }
                else
                {
                    // The rescan sound plays for every matched row, before the details and
                    // orderable checks.
                    AudioPlayer.Play(AudioPlayerSound.Rescan);

                    rescanned = true;
                    // A row without details gets the generic rescan handling. A row with details
                    // that is not orderable gets no counter change at all.
                    if (item.Details == null)
                    {
                        handleItemRescan(item, itemViewCell, value);
                    }
                    else if (item.Orderable)
                    {
                        // A single popup "listqty" option replaces the normal rescan increment. It
                        // either auto-increments the one option value or opens the option quantity
                        // view.
                        Option lqOption = item.Details.OptionList.FirstOrDefault(x => ((x.Popup) && (x.Type.ToLower() == "listqty")));
                        if (lqOption != null && item.Details.OptionList.Count == 1)
                        {
                            moveItemCellToTop(itemViewCell);
                            if (lqOption.OptionParameter.AutoIncIfSingle && lqOption.OptionItems.Count == 1)
                            {
                                // For example, an option value of "4" becomes 5, and both Qty and
                                // the option value are set to 5 before the options are
                                // re-serialized.
                                int i = 0;
                                // A non-numeric option value parses as 0, so the first
                                // auto-increment yields 1.
                                int.TryParse(lqOption.OptionItems[0].Value, out i);
                                i++;
                                item.Qty = i;
                                lqOption.OptionItems[0].Value = i.ToString();
                                OptionHelper.Reblob(item);
                                itemViewCell.NotifyInputPropertiesChanged();
                            }
                            else
                            {
                                // When auto-increment does not apply, the option quantity view
                                // opens, and its changes return through OnItemModified.
                                OptionListQtyView optionListQtyView = new OptionListQtyView(item, lqOption, false, true);
                                optionListQtyView.OnModified = OnItemModified;
                                await navigation.PushAsync(optionListQtyView, false);
                            }
                        }
                        else
                        {
                            handleItemRescan(item, itemViewCell, value);
                        }
                    }
                }

                // Only scanned entries are logged to the tracker.
                if (scanned)
                {
                    tracker.Log(item);
                }

                // The raw entered value is stored as a search key so later entries of the same
                // code match through ContainsSearchKey in findItem.
                item.AddSearchKey(value);
                item.Save(true);

                if (itemViewCell != null)
                {
                    itemViewCell.NotifyInputPropertiesChanged();
                }

                // Remembered for the next entry: it may become the quantity target, and with
                // non-sequential multiple instances it is the only rescan candidate.
                previousItem = itemViewCell;

                bool completedMultiplePrompt = false;

                // Lookup runs only for newly added items without details. Rescans never trigger a
                // lookup.
                if ((!rescanned) && (item.Details == null))
                {
                    // The lookup gets the entry duration in milliseconds. Its result tells whether
                    // a multiple prompt has already been completed.
                    completedMultiplePrompt = await LookupHandler.Lookup(item, milliseconds);

                    //urm handling...
                    if (Setup.Settings.Instance.User.SupplierCode.ToLower() == "urm")
                    {
                        if (!completedMultiplePrompt && item.Details != null)
                        {                            
                            Option qtyListOption = item.Details.OptionList.FirstOrDefault(x => ((x.Popup) && (x.Type.ToLower() == "listqty")));
                            if (qtyListOption != null && item.Details.OptionList.Count == 1)
                            {
                                if (qtyListOption.OptionParameter.AutoIncIfSingle && qtyListOption.OptionItems.Count == 1)
                                {
                                    qtyListOption.OptionItems[0].Value = "1";
                                    item.Qty = 1;
                                    OptionHelper.Reblob(item);
                                    itemViewCell.NotifyInputPropertiesChanged();
                                }
                            }
                        }
                    }

                    //MULTIPLE item popup ordering configurably handled
                    if ((item.Details != null) && (item.ItemDetails.Count > 1) && (parameterReader.MultipleItemPopup))
                    {
                        await ShowWaitScreen("loading item prompt...");

                        completedMultiplePrompt = false;
                        MultipleItemListView multipleItemListView = new MultipleItemListView(order, item, item.ItemDetails);
                        multipleItemListView.OnCancelled = (_obj) =>
                        {
                            completedMultiplePrompt = true;
                            OnItemDeleted(_obj as Item);
                        };
                        multipleItemListView.OnCompleted = (_obj) =>
                        {
                            completedMultiplePrompt = true;
                            populateItemList();
                        };
                        await navigation.PushAsync(multipleItemListView, false);

                        await HideWaitScreen();

                        while (!completedMultiplePrompt)
                        {
                            await Task.Delay(100);
                        }
                    }
                }

                // On-demand tag printing happens only on rescans and only when a label format is
                // configured.
                if (rescanned)
                {
                    // The tag is built from the label format and sent over Bluetooth to the
                    // configured printer with the configured delay. The item is then marked
                    // printed under that format's name and saved.
                    if (settings.Bluetooth.PrintOnDemand && settings.Bluetooth.LabelFormat != null)
                    {
                        PrintHelper printHelper = new PrintHelper(item);
                        bool printable = printHelper.CanPrintTag();
                        if (printable)
                        {
                            await ShowWaitScreen("printing tag...");
                            string tag = settings.Bluetooth.LabelFormat.Construct(item);
                            await DependencyService.Get<IBluetooth>().SendData(settings.Bluetooth.PrinterName, tag, parameterReader.PrintingDelayMillis);
                            item.PrintedLabel = settings.Bluetooth.LabelFormat.Name;
                            item.Printed = true;
                            item.Save(true);
                            await HideWaitScreen();
                        }
                    }
                }
                // Every path that gets past the quantity and veto branches ends here, which
                // restores focus and the reader.
                completeSearch(item);
                return itemViewCell;
            }
        }

        /// <summary>
        /// Refocuses the entry only when the camera is closed and the parameter requests it. The
        /// reader is always re-enabled after a short delay.
        /// </summary>
        protected virtual void completeSearch(Item item)
        {
            if (!CameraScanVisible)
            {
                if (parameterReader.EntryKeypadAfterEntry)
                {
                    FocusRequest?.Invoke();
                }
            }
            enableReader();
        }

        /// <summary>
        /// async void with a 250 ms delay, so callers return before the reader is enabled again.
        /// </summary>
        async void enableReader()
        {
            await Task.Delay(250);
            scanner.EnableReader();
        }

        #endregion
        #region back button methods

        /// <summary>
        /// On non-dashboard home screens, an order whose items are all deleted, or that has no
        /// items, is flagged deleted when leaving.
        /// </summary>
        public override void BackMethod()
        {
            if (settingsReader.HomeScreen != "dashboard")
            {
                var undeleted = order.All().FirstOrDefault(x => x.Deleted == false);
                if (undeleted == null)
                {
                    order.Deleted = true;
                    order.Save(true);
                }
            }

            ExitScreen();
        }

        /// <summary>
        /// Not awaited. The dashboard home screen pops one page, and any other home screen pops to
        /// the root.
        /// </summary>
        public virtual void ExitScreen()
        {
            if (settingsReader.HomeScreen == "dashboard")
            {
                navigation.PopAsync(false);
                return;
            }
            navigation.PopToRootAsync(false);
        }

        #endregion
        #region list methods

        private async void itemTappedMethod(object obj)
        {
            if (obj == null)
            {
                return;
            }

            ItemViewCellModel cell = obj as ItemViewCellModel;
            // A swipe-right removal also fires a tap. Ignoring a recent swipe avoids acting on a
            // row that was just removed.
            if (cell.SwipeRightCommand.HappenedRecently)
            {
                //a swipe right thing occured recently and the item was just taken out of the list, the itemlist will be empty
                return;
            }

            // Taps on rows without details do nothing. An unorderable item offers removal, and
            // when confirmed it is flagged deleted, saved and dropped from the list.
            Item item = cell.Item;
            if (item.Details == null)
            {
                return;
            }

            if (!item.Orderable)
            {
                if (await DisplayAlert("Unorderable", "This item is unorderable.  Would you like to remove it from this order", "Yes", "No"))
                {
                    item.Deleted = true;
                    item.Save(true);
                    OnItemDeleted(item);
                }
                return;
            }

            // More than one detail opens the chooser. A single popup "listqty" option opens the
            // option quantity view. Anything else opens the detail view, whose delete and modify
            // callbacks feed back here.
            if (item.ItemDetails.Count > 1)
            {
                MultipleItemListView multipleItemListView = new MultipleItemListView(order, item, item.ItemDetails);
                multipleItemListView.OnCancelled = (_obj) =>
                {
                    OnItemDeleted(_obj as Item);
                };
                multipleItemListView.OnCompleted = (_obj) =>
                {
                    populateItemList();
                };
                await navigation.PushAsync(multipleItemListView, false);
            }
            else
            {
                Option lqOption = item.Details.OptionList.FirstOrDefault(x => ((x.Popup) && (x.Type.ToLower() == "listqty")));
                if (lqOption != null && item.Details.OptionList.Count == 1)
                {
                    OptionListQtyView optionListQtyView = new OptionListQtyView(item, lqOption, false, true);
                    optionListQtyView.OnModified = OnItemModified;
                    await navigation.PushAsync(optionListQtyView, false);
                }
                else
                {
                    DetailView detailView = new DetailView(order, item, false);
                    detailView.OnItemDeleted = OnItemDeleted;
                    detailView.OnItemModified = OnItemModified;
                    await navigation.PushAsync(detailView, false);
                }
            }
        }

        /// <summary>
        /// Rebuilds the list without the item between the batch callbacks so the view updates once.
        /// It clears previousItem if that was the removed row, so no quantity goes to a removed
        /// item.
        /// </summary>
        private void OnItemDeleted(Item item)
        {
            BatchBegin?.Invoke();

            // Rows are kept by comparing items by reference, so only rows for this exact item
            // object are removed.
            var remaining = Items.FindAll(x => x.Item != item).ToList();
            Items.Clear();
            Items.AddRange(remaining);

            if (null != previousItem && previousItem.Item == item)
            {
                previousItem = null;
            }

            BatchEnd?.Invoke();
        }

        /// <summary>
        /// A modification that flagged the item deleted is handled as a deletion. Otherwise the
        /// matching row is refreshed and moved to the top.
        /// </summary>
        private void OnItemModified(Item item)
        {
            if (item.Deleted)
            {
                OnItemDeleted(item);
                return;
            }

            // Custom row models also refresh their extra properties before the common input
            // properties.
            ItemViewCellModel viewCellModel = Items.FirstOrDefault(x => x.Item == item);
            if (viewCellModel != null)
            {
                if (viewCellModel is CustomItemViewCellModel)
                {
                    (viewCellModel as CustomItemViewCellModel).NotifyCustomPropertiesChanged();
                }
                viewCellModel.NotifyInputPropertiesChanged();

                moveItemCellToTop(viewCellModel);
            }
        }

        /// <summary>
        /// Newest activity always sits at index 0.
        /// </summary>
        private void moveItemCellToTop(ItemViewCellModel viewCell)
        {
            int index = Items.IndexOf(viewCell);
            if (index != 0)
            {
                Items.Move(index, 0);
            }
        }

        /// <summary>
        /// Starts at construction and is reset by the SearchText setter when text arrives on an
        /// empty field.
        /// </summary>
        private DateTime InputStartTime = DateTime.Now;
        /// <summary>
        /// Field initializers run before the constructor body, so scanner is already set when the
        /// constructor enables the reader.
        /// </summary>
        private IScanner scanner = DependencyService.Get<IScanner>();
        /// <summary>
        /// Built from the global settings instance, not from the order's parameters.
        /// </summary>
        private ScanTracker tracker = new ScanTracker(new Setup.SettingsReader(Setup.Settings.Instance).CameraScanEngineFlag);

        //IComparable is not implementable for item easily
        public class ItemSorter : IComparer<Item>
        {
            private SortField field;
            private SortDirection direction;

            public ItemSorter(SortField field, SortDirection direction)
            {
                this.field = field;
                this.direction = direction;
            }

            /// <summary>
            /// Deleted-or-not is not considered. Description treats missing details as an empty
            /// string.
            /// </summary>
            public int Compare(Item x, Item y)
            {
                int comparison = 0;
                switch (field)
                {
                    case SortField.Item:
                        {
                            string xnum = x.Number;
                            string ynum = y.Number;
                            // string.Compare is culture-sensitive by default, so numbers compare
                            // as text. For example, "100" sorts before "20".
                            comparison = string.Compare(xnum, ynum);
                        }
                        break;
                    case SortField.Description:
                        {
                            string xdescr = x.Details != null ? x.Details.Description : "";
                            string ydescr = y.Details != null ? y.Details.Description : "";
                            comparison = string.Compare(xdescr, ydescr);
                        }
                        break;
                    case SortField.Quantity:
                        {
                            double xqty = x.Qty;
                            double yqty = y.Qty;
                            // For example, Qty 2 and Qty 10 compare as 2 < 10, so Descending puts
                            // 2 first and Ascending puts 10 first.
                            comparison = xqty.CompareTo(yqty);
                        }
                        break;
                    // Modified is also used for any field without a case of its own.
                    default:
                        {
                            DateTime xmod = x.Modified;
                            DateTime ymod = y.Modified;
                            comparison = xmod.CompareTo(ymod);
                        }
                        break;
                }
                // The sign is flipped for Ascending, so with the default Modified field
                // "ascending" lists the newest first.
                if (direction == SortDirection.Ascending)
                {
                    comparison *= -1;
                }
                return comparison;
            }
        }

        #endregion
    }
}
