/*
 * Builds the item-browse screen for one order. The constructor turns each browsable item into an
 * order Item (reusing an existing one when the order allows only one instance) and a cell model
 * kept in the full `items` list. updateVisibleItems derives VisibleItems from that list by filter,
 * search text, sort and the MAX ITEMS cap. Hot buttons, the filter/sort popups, reset and search
 * each change the filter, sort or SearchText and then call updateVisibleItems. Taps open a group
 * link, the substitute flow, a list-quantity view or the detail view, whose callbacks refresh the
 * affected cell. Back and done remove unsaved items before leaving.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Xamarin.Forms;
using System.ComponentModel;
using Syncfusion.ListView.XForms;
using Syncfusion.DataSource.Extensions;
using AirServices.DTO.Responses;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.WebApi.Objects;
using Shared.Ordering.Enums;
using Shared.ViewCellModels.Items;
using Shared.ViewCellModels.Items.Factories;
using Shared.ViewModels.Base;
using static Shared.Delegates.Delegates;
using Shared.Commands;
using Shared.ViewModels.Ordering.Submodels;
using Shared.Ordering.Headers;
using Shared.ViewModels.Ordering;
using Shared.Views.Web;
using Shared.Views.Ordering.Details;
using Shared.Views.Instructions;
using Shared.Views.Sending;
using Shared.ViewPopups.Filtering;
using Rg.Plugins.Popup.Services;
using Shared.Setup;
using Shared.Helpers.Items;
using Shared.ViewCells.Items;
using Shared.ViewCells.Items.Factories;
using Shared.Views.Options;
using Shared.Controls.Buttons;
using Shared.Setup.Config;
using Shared.Controls.Panels;
using Shared.Controls.Pages;
using Shared.WebApi;

namespace Shared.ViewModels.Items
{
    public class ItemBrowseViewModel : BaseViewModel
    {
        /// <summary>
        /// Raised from the CameraScanVisible setter with the new visibility, and only when the
        /// value actually changes.
        /// </summary>
        public OnCameraVisibilityDelegate CameraVisisbilityApplied;
        /// <summary>
        /// Called with null by BackMethod and doneMethod, after unsaved items are removed and
        /// before navigation.
        /// </summary>
        public OnDoneDelegate OnDone;

        /// <summary>
        /// When false, TotalRowHeight is 0 whatever TotalModel holds.
        /// </summary>
        public bool ShowTotals { get; set; } = true;

        /// <summary>
        /// Counts only the filtered, searched and capped list, not all browsable items;
        /// updateVisibleItems refreshes it through its all-properties change notice.
        /// </summary>
        public string VisibleItemText
        {
            get
            {
                return "SHOWING " + VisibleItems.Count + " ITEMS";
            }
        }

        /// <summary>
        /// Combines the current filter and sort descriptions. For example, filter "Produce" and
        /// sort "Price" give SHOWING "PRODUCE", SORTING BY "PRICE". With neither set the result is
        /// empty, which collapses the filter row through FilterTextHeight and HasFilterText.
        /// </summary>
        public string FilterSortText
        {
            get
            {
                string filterSort = "";
                if (filter != null)
                {
                    filterSort = "SHOWING \"" + filter.Description + "\"";
                }
                if (sort != null)
                {
                    // The comma is added only when a filter part already exists, so a sort alone
                    // has no leading separator.
                    if (!string.IsNullOrEmpty(filterSort)) filterSort += ", ";
                    filterSort += "SORTING BY \"" + sort.Description + "\"";
                }
                return filterSort.ToUpper();
            }
        }

        public double FilterTextHeight
        {
            get
            {
                if (string.IsNullOrEmpty(FilterSortText)) return 0;
                return 32;
            }
        }

        public bool HasFilterText
        {
            get
            {
                if (string.IsNullOrEmpty(FilterSortText)) return false;
                return true;
            }
        }

        public bool CollapsableGroups { get; private set; }
        public bool AllowCameraScanning { get; private set; }

        /// <summary>
        /// While the camera is shown, ScannerWindowHeight above 1 is an absolute height and 1 or
        /// less is a fraction of the display height, with 0 or less replaced by 0.33. For example,
        /// a display height of 800 and a ratio of 0.5 give 400. A non-positive result falls back to
        /// 180. Without the camera the row is 40 when search is enabled, else 0.
        /// </summary>
        public double SearchRowHeight
        {
            get
            {
                if (CameraScanVisible)
                {
                    if (ScannerConfiguration.ScannerWindowHeight > 1)
                    {
                        return ScannerConfiguration.ScannerWindowHeight;
                    }
                    else
                    {
                        float windowRatio = ScannerConfiguration.ScannerWindowHeight;
                        if (windowRatio <= 0) windowRatio = 0.33f;
                        double windowHeight = DependencyService.Get<ServiceInterfaces.IDevice>().DisplayHeight * windowRatio;
                        if (windowHeight <= 0) windowHeight = 180;
                        return windowHeight;
                    }
                }
                if (IsSearchVisible) return 40;
                return 0;
            }
        }

        /// <summary>
        /// Created from the order on first read and cached for later reads.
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

        private ScanConfiguration scanConfiguration;
        private bool cameraScanVisible;
        private bool cameraScanPaused;
        private Order order;
        private BrowsableItems browsableItems;

        /// <summary>
        /// The camera view takes the place of the search box, so search is hidden while the camera
        /// is visible.
        /// </summary>
        public bool IsSearchVisible
        {
            get
            {
                if (CameraScanVisible) return false;
                return isSearchEnabled;
            }
        }

        /// <summary>
        /// The setter also raises SearchRowHeight and IsSearchVisible because both are computed
        /// from this flag.
        /// </summary>
        public bool CameraScanVisible
        {
            set
            {
                if (cameraScanVisible != value)
                {
                    cameraScanVisible = value;
                    NotifyPropertyChanged("CameraScanVisible");
                    NotifyPropertyChanged("SearchRowHeight");
                    NotifyPropertyChanged("IsSearchVisible");
                    if (CameraVisisbilityApplied != null)
                    {
                        CameraVisisbilityApplied(cameraScanVisible);
                    }
                }
            }
            get
            {
                return cameraScanVisible;
            }
        }

        /// <summary>
        /// Set true and back to false around applying a scanned value in onCameraValueScanned.
        /// </summary>
        public bool CameraScanPaused
        {
            set
            {
                if (cameraScanPaused != value)
                {
                    cameraScanPaused = value;
                    NotifyPropertyChanged("CameraScanPaused");
                }
            }
            get
            {
                return cameraScanPaused;
            }
        }

        /// <summary>
        /// 40 only when totals are enabled and a TotalModel exists; the constructor assigns a
        /// LiveTotalModel.
        /// </summary>
        public double TotalRowHeight
        {
            get
            {
                if (!ShowTotals) return 0;
                if (TotalModel == null) return 0;
                return 40;
            }
        }

        public TotalModel TotalModel { get; set; }

        public string SearchText { get; set; }

        public virtual Keyboard KeyboardType
        {
            get
            {
                return Keyboard.Default;
            }
        }

        public virtual double ItemTileHeight
        {
            get
            {
                return order.ParameterReader.TileHeight;
            }
        }

        /// <summary>
        /// Each time the list realizes a cell, a new factory for the order builds the view cell.
        /// </summary>
        public virtual DataTemplate ItemTemplate
        {
            get
            {
                return new DataTemplate(() =>
                {
                    ItemViewCellFactory itemViewCellFactory = new ItemViewCellFactory(order);
                    return itemViewCellFactory.Create();
                });
            }
        }

        public virtual ImageSource DoneImage
        {
            get
            {
                return ImageSource.FromResource("Shared.Resources.Images.circle_meta.png");
            }
        }

        public virtual ImageSource BackImage
        {
            get
            {
                return ImageSource.FromResource("Shared.Resources.Images.circle_back.png");
            }
        }

        /// <summary>
        /// Taken from the order; shown as the alert flag on the instructions menu entry and raised
        /// again after the instruction view closes.
        /// </summary>
        public bool HasRequirements
        {
            get
            {
                return order.Incomplete;
            }
        }

        public bool HasWarning
        {
            get
            {
                return order.Warnings;
            }
        }

        /// <summary>
        /// Rebuilt on every read, so the flags and parameters are re-evaluated each time the menu
        /// is shown. SlideoutAction matches the lowercased labels "add all", "remove all",
        /// "instructions", "send" and "delete"; any other label goes to the base class.
        /// </summary>
        public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
        {
            get
            {
                ObservableCollection<HamburgerMenuItem> menu = new ObservableCollection<HamburgerMenuItem>();

                menu.Add(new HamburgerMenuItem("HOME", ""));
                menu.Add(new HamburgerMenuItem("", ""));
                
                // ADD ALL and REMOVE ALL appear only when the parameter value is exactly "1".
                if (browsableItems.Parameters.GetParameterValue("ENABLE ADD ALL") == "1")
                {
                    menu.Add(new HamburgerMenuItem("ADD ALL", ""));
                    menu.Add(new HamburgerMenuItem("REMOVE ALL", ""));
                    menu.Add(new HamburgerMenuItem("", ""));
                }

                // Send, delete and the instructions entry exist only for the Browse header type,
                // and the instructions entry only when the order has at least one instruction.
                if (order.ParameterReader.TypeOfHeader == TypeOfHeader.Browse)
                {
                    if (order.Instructions.Count > 0)
                    {
                        menu.Add(new HamburgerMenuItem(order.ParameterReader.LabelOrderMeta, "instructions") { Alert = HasRequirements, Warning = HasWarning });
                    }
                    menu.Add(new HamburgerMenuItem("SEND", ""));

                    menu.Add(new HamburgerMenuItem("", ""));

                    menu.Add(new HamburgerMenuItem("DELETE", ""));

                    menu.Add(new HamburgerMenuItem("", ""));
                }

                menu.Add(new HamburgerMenuItem("USER SETUP", ""));
                menu.Add(new HamburgerMenuItem("HELP", ""));
                menu.Add(new HamburgerMenuItem("REPORT A PROBLEM", ""));

                return menu;
            }
        }

        /// <summary>
        /// Set once in the constructor from ENABLE TEXT SEARCH.
        /// </summary>
        private bool isSearchEnabled { get; set; }

        public TapCommand DoneCommand { get; set; }

        public TapCommand FilterCommand { get; set; }

        public TapCommand SortCommand { get; set; }

        public TapCommand ResetCommand { get; set; }

        public TapCommand CameraCommand { get; set; }

        /// <summary>
        /// A plain Command, because it receives the scan result as its parameter.
        /// </summary>
        public Command CameraValueScanned { get; set; }

        public TapCommand CameraCloseCommand { get; set; }

        public TapCommand SearchCommand { get; set; }

        public TapCommand ItemTappedCommand { get; set; }
        
        /// <summary>
        /// Replaced with a new list by updateVisibleItems and insertViewCell, each followed by a
        /// property-change notice.
        /// </summary>
        public List<ItemViewCellModel> VisibleItems { get; set; } = new List<ItemViewCellModel>();

        /// <summary>
        /// The full set of cell models, one per browsable item; it is the source that every filter,
        /// search and sort starts from, and refreshItemList rebuilds it.
        /// </summary>
        private List<ItemViewCellModel> items { get; set; } = new List<ItemViewCellModel>();
        /// <summary>
        /// Models saved by ADD ALL since the last list update. REMOVE ALL reverts exactly these,
        /// and updateVisibleItems clears them, which is why the add-all prompt warns that changing
        /// sort or filter loses the undo.
        /// </summary>
        private List<ItemViewCellModel> itemsAddedInBulk = new List<ItemViewCellModel>();

        public ItemBrowseViewModel(INavigation navigation, Order order, BrowsableItems browsableItems, OnAddHotButtonsHandler onAddHotButtons) : base(navigation)
        {
            this.order = order;
            this.browsableItems = browsableItems;

            // Each flag is on only when its parameter value is exactly "1"; a missing or other
            // value leaves it off.
            isSearchEnabled = browsableItems.Parameters.GetParameterValue("ENABLE TEXT SEARCH") == "1";
            CollapsableGroups = browsableItems.Parameters.GetParameterValue("ENABLE GROUP COLLAPSE") == "1";
            AllowCameraScanning = browsableItems.Parameters.GetParameterValue("ENABLE CAMERA SCAN") == "1";

            ItemTappedCommand = new TapCommand((obj) => itemTappedMethod(obj));
            DoneCommand = new TapCommand(() => doneMethod());
            FilterCommand = new TapCommand(() => filterMethod());
            SortCommand = new TapCommand(() => sortMethod());
            ResetCommand = new TapCommand(() => resetMethod());
            SearchCommand = new TapCommand(() => searchMethod());

            CameraCommand = new TapCommand(() => cameraMethod(), () => cameraCanExecute());
            CameraValueScanned = new Command((obj) => cameraValueScanned(obj));
            CameraCloseCommand = new TapCommand(() => closeCameraMethod());
            
            TotalModel = new LiveTotalModel(order);

            ItemViewCellModelFactory itemModelFactory = new ItemViewCellModelFactory(order);
            // One order item and one cell model per browsable item, in browse order.
            foreach (var browsableItem in browsableItems.Items)
            {
                Item item = null;
                // When the order allows neither multiple-instance mode, an existing item with the
                // same number is reused so its quantity shows in the list; otherwise a new Item is
                // always created.
                if (!order.ParameterReader.AllowMultipleItemInstances && order.ParameterReader.AllowMultipleItemInstancesNonSequential==false)
                {
                    item = order.Find(browsableItem.Number, true);
                }
                // An existing item with more than one detail entry is not reused; a new item is
                // created in its place.
                if (item != null && item.ItemDetails.Count > 1) item = null; //not supported
                if (item == null)
                {
                    // New items enter the order at once; removeUnsavedItems later drops those
                    // whose ID is still zero or below.
                    item = new Item(order, browsableItem.Number);
                    item.ApplyDetails(browsableItem);
                    order.Add(item);
                }
                // Browse cells cannot be swiped right and do not prompt on delete. Taps are routed
                // to this view model's ItemTappedCommand, and the watermark is tinted with the
                // item's group color at half opacity.
                var itemModel = itemModelFactory.Create(item, onActionClicked, true);
                itemModel.ShowDeletePrompt = false;
                itemModel.AllowRightSwipe = false;
                itemModel.ItemTappedCommand = this.ItemTappedCommand;
                itemModel.Watermark.TempBackcolor = item.Details.GroupColor;
                itemModel.Watermark.BackcolorOpacity = 0.5f;
                items.Add(itemModel);
            }

            // Filters and sorts with a positive HotAction become hot buttons, ordered by Priority
            // and handed to the caller with the browse parameters for display.
            List<HotButton> hotButtons = new List<HotButton>();
            foreach (var g in this.browsableItems.Filters.Collection.FindAll(x => x.HotAction > 0))
            {
                hotButtons.Add(new HotButton(g, onHotButtonTapped));
            }
            foreach (var g in this.browsableItems.Sorts.Collection.FindAll(x => x.HotAction > 0))
            {
                hotButtons.Add(new HotButton(g, onHotButtonTapped));
            }
            if (onAddHotButtons != null)
            {
                onAddHotButtons(hotButtons.OrderBy(x => x.Priority).ToList(), this.browsableItems.Parameters);
            }

            //set default filter
            string defaultFilter = browsableItems.Parameters.GetParameterValue("DEFAULT FILTER");
            // The default filter is looked up by Id; with no match the filter stays null and
            // nothing is filtered.
            if (!string.IsNullOrEmpty(defaultFilter))
            {
                filter = browsableItems.Filters.Collection.FirstOrDefault(x => x.Id == defaultFilter);
            }
            //set default sort
            string defaultSort = browsableItems.Parameters.GetParameterValue("DEFAULT SORT");
            // DEFAULT SORT has the form "id,direction"; for example "Price,-1" selects the sort
            // whose Id is "Price" in descending order. Any other number of comma parts is ignored,
            // and an unparsable direction becomes 0, which sorts ascending because only a negative
            // direction reverses.
            if (!string.IsNullOrEmpty(defaultSort))
            {
                string[] parts = defaultSort.Split(',');
                if (parts.Length == 2)
                {
                    sort = browsableItems.Sorts.Collection.FirstOrDefault(x => x.Id == parts[0]);
                    if (sort != null)
                    {
                        int dir = 0;
                        int.TryParse(parts[1], out dir);
                        // The direction is stored on the shared sort object from the Sorts
                        // collection.
                        sort.Direction = dir;
                    }
                }
            }

            //set visible items too
            updateVisibleItems();
        }

        /// <summary>
        /// Hiding the camera when the page goes away also raises CameraVisisbilityApplied(false) if
        /// it was visible.
        /// </summary>
        public override void ViewDisappearing()
        {
            CameraScanVisible = false;
        }

        /// <summary>
        /// obj is either a cell model or the list's ItemTappedEventArgs. Group header taps open the
        /// GroupLink of the group's first item: a PDF viewer when the link ends in ".pdf" (any
        /// case), otherwise a web view. A group without a link ignores the tap.
        /// </summary>
        protected async void itemTappedMethod(object obj)
        {
            if (obj == null) return;
            
            if (!(obj is ItemViewCellModel) && (obj as Syncfusion.ListView.XForms.ItemTappedEventArgs).ItemData.GetType() == typeof(GroupResult))
            {
                ItemViewCellModel itemModel = ((obj as Syncfusion.ListView.XForms.ItemTappedEventArgs).ItemData as GroupResult).Items.ToList<ItemViewCellModel>().First();
                if (string.IsNullOrEmpty(itemModel.Item.Details.GroupLink)) return;
                MOBIContentPage view = null;
                if(itemModel.Item.Details.GroupLink.ToLower().EndsWith(".pdf"))
                {
                    view = new Shared.Views.Web.WebPDFView(itemModel.Item.Details.GroupLink);
                }
                else
                {
                    view = new Shared.Views.Web.WebActionView(itemModel.Item.Details.GroupLink);
                }
                await navigation.PushAsync(view, false);
                return;
            }

            ItemViewCellModel viewCell = obj as ItemViewCellModel;
            Item item = viewCell.Item;
            // Before the item opens, a configured substitute is looked up through the web API
            // behind a wait screen. An empty result shows an alert and stops.
            if (item.Details.HasSubstitute)
            {
                await ShowWaitScreen("retrieving substitute...");
                Item substituteItem = new Item();
                substituteItem.Number = item.Details.Substitute;
                WebApiItem api = new WebApiItem(settings);
                ItemDetailResponseRev substituteResponse = await api.Lookup(settings.User, order, substituteItem);
                if (substituteResponse.ItemDetails.Count == 0)
                {
                    await DisplayAlert("Unknown Substitute", "Sorry, but we were unable to get the substitute information.  Please check your connection and try again later.", "Okay");
                    await HideWaitScreen();
                    return;
                }
                ItemDetail detail = substituteResponse.ItemDetails[0];
                // Accepting the substitute removes the original from the order and from the list,
                // remembering its position. The substitute reuses an existing order item with its
                // number or gets a new one carrying the original's list id. Either way it records
                // the original number and description, and its cell goes back into the same
                // position. Declining stops without opening any detail view.
                if (await DisplayAlert("Substitute Item", "There is a substitute for this item.\r\n\r\n" + detail.Number + "\r\n" + detail.Description + "\r\n\r\nWould you like to use this item?", "Yes", "No"))
                {
                    //really, first remove the existing backer
                    order.Remove(item);

                    //remove view cell and remember position
                    int viewCellIndex = -1;
                    ItemGroupViewCellModel viewCellGroup = null;
                    removeViewCell(viewCell, out viewCellIndex, out viewCellGroup);
                    string itemNumber = item.Number;
                    string orig = item.Details.Description;
                    string listid = item.ListId;

                    item = order.Find(substituteItem.Number, true);
                    if (item == null)
                    {
                        item = new Item(order, substituteItem.Number);
                        item.ApplyDetails(substituteResponse.ItemDetails);
                        item.ListId = listid;
                        item.OriginalItem = itemNumber;
                        item.OriginalDescription = orig;

                        order.Add(item);
                    }
                    else
                    {
                        item.OriginalItem = itemNumber;
                        item.OriginalDescription = orig;
                    }

                    ItemViewCellModelFactory itemModelFactory = new ItemViewCellModelFactory(order);
                    ItemViewCellModel vmiSub = itemModelFactory.Create(item, onActionClicked, false);
                    vmiSub.ShowDeletePrompt = false;
                    vmiSub.AllowRightSwipe = false;
                    vmiSub.ItemTappedCommand = this.ItemTappedCommand;
                    insertViewCell(vmiSub, viewCellIndex, viewCellGroup);
                }
                else
                {
                    await HideWaitScreen();
                    return;
                }


                await HideWaitScreen();
            }

            // Remembered so OnListQuantityDone can refresh this cell when the list-quantity view
            // closes.
            currentlyViewedItem = viewCell;

            //maybe show the listqty
            Option popupOption = item.Details.OptionList.FirstOrDefault(x => x.Popup && x.Type.ToLower()=="listqty");
            if(popupOption != null && item.Details.OptionList.Count == 1)
            {
                OptionListQtyView listqty = new OptionListQtyView(item, popupOption,false, true);
                listqty.OnModified = OnItemModified;
                listqty.OnDone = OnListQuantityDone;
                await navigation.PushAsync(listqty, false);
            }
            else
            {
                //show the standard detail view
                DetailView itemDetailView = new DetailView(order, item);
                itemDetailView.OnItemDeleted = OnItemDeleted;
                itemDetailView.OnItemModified = OnItemModified;

                await navigation.PushAsync(itemDetailView, false);
            }            
        }

        ItemViewCellModel currentlyViewedItem;

        /// <summary>
        /// The index reported is the cell's position in VisibleItems before removal, or -1 when it
        /// is not visible; group is always returned as null.
        /// </summary>
        private void removeViewCell(ItemViewCellModel viewCell, out int index, out ItemGroupViewCellModel group)
        {
            index = -1;
            group = null;

            index = VisibleItems.IndexOf(viewCell);
            VisibleItems.Remove(viewCell);
        }

        /// <summary>
        /// The new list copy and notice tell bindings that VisibleItems changed after the insert.
        /// </summary>
        private void insertViewCell(ItemViewCellModel viewCell, int index, ItemGroupViewCellModel group)
        {
            VisibleItems.Insert(index, viewCell);
            VisibleItems = new List<ItemViewCellModel>(VisibleItems);
            NotifyPropertyChanged("VisibleItems");
        }

        private void OnListQuantityDone(object obj)
        {
            if (currentlyViewedItem != null)
            {
                currentlyViewedItem.NotifyInputPropertiesChanged();
                currentlyViewedItem = null;
            }
        }

        /// <summary>
        /// A deleted item's cell stays in the list; only its displayed values are refreshed.
        /// </summary>
        private void OnItemDeleted(Item item)
        {
            OnItemModified(item);
        }

        /// <summary>
        /// The cell is found by reference to the same Item, so a cell that is filtered out is not
        /// refreshed until the list is rebuilt. Custom cell models also refresh their custom
        /// properties.
        /// </summary>
        private void OnItemModified(Item item)
        {
            ItemViewCellModel model = VisibleItems.FirstOrDefault(x => x.Item==item);
            if(model!=null)
            {
                if (model is CustomItemViewCellModel)
                {
                    (model as CustomItemViewCellModel).NotifyCustomPropertiesChanged();
                }

                model.NotifyInputPropertiesChanged();
            }
        }

        public override async Task SlideoutAction(object obj)
        {
            string label = obj.ToString();
            // Only visible, orderable items are saved and remembered. Items hidden by the filter,
            // the search or the MAX ITEMS cap are not added.
            if (label.ToLower() == "add all")
            {
                if (await DisplayAlert("Add All?", "Are you sure you want to add all items?  If you do so, then change the sort/filter, you'll be unable to undo this action.", "Yes, add all", "No"))
                {

                    await ShowWaitScreen("adding items...");

                    await Task.Delay(250);

                    {
                        foreach (ItemViewCellModel model in VisibleItems)
                        {

                            if (model.Item.Details.IsOrderable)
                            {
                                model.Item.Save(true);
                                model.NotifyInputPropertiesChanged();
                                itemsAddedInBulk.Add(model);
                            }
                        }
                    }

                    await HideWaitScreen();

                }
            }
            else if (label.ToLower() == "remove all")
            {
                // Runs without a confirmation prompt. Each item from the latest ADD ALL is marked
                // deleted with quantity 0 and saved.
                await ShowWaitScreen("removing items...");

                await Task.Delay(250);

                foreach (ItemViewCellModel model in itemsAddedInBulk)
                {
                    model.Item.Deleted = true;
                    model.Item.Qty = 0;
                    model.Item.Save(true);
                    model.NotifyInputPropertiesChanged();
                }

                await HideWaitScreen();
            }
            else if (label.ToLower()=="instructions")
            {
                // The instruction view may change the order's requirement and warning state, so
                // both flags and the menu are raised again when it finishes.
                InstructionView iview = new InstructionView(order);
                iview.OnDone = (_obj) =>
                {
                    NotifyPropertyChanged("HasRequirements");
                    NotifyPropertyChanged("HasWarning");
                    NotifyPropertyChanged("HamburgerMenuItems");
                }; //it might add enough instructions to make the red alert
                await navigation.PushAsync(iview, false);
            }
            else if (label.ToLower()=="send")
            {
                // Unsaved items are dropped before the send view opens. refreshItemList is handed
                // to the send view as its callback.
                removeUnsavedItems();

                SendSingleView sendView = new SendSingleView(order, refreshItemList);
                await navigation.PushAsync(sendView, false);
                return;
            }
            else if (label.ToLower()=="delete")
            {
                // Confirmed deletion marks the whole order deleted, saves it and returns to the
                // root page.
                if(await App.Current.MainPage.DisplayAlert("Delete?", "Are you sure you want to delete this entire order?", "Yes", "No"))
                {
                    order.Deleted = true;
                    order.Save(true);
                    navigation.PopToRootAsync(false);
                }
            }
            else
            {
                base.SlideoutAction(obj);
            }
        }

        /// <summary>
        /// this is used for 'adding' items where you need to refresh the view to see the new quantities in the items
        /// </summary>
        private void refreshItemList()
        {
            items.Clear();
            ItemViewCellModelFactory itemModelFactory = new ItemViewCellModelFactory(order);
            foreach (var browsableItem in browsableItems.Items)
            {
                Item item = null;
                if (!order.ParameterReader.AllowMultipleItemInstances && order.ParameterReader.AllowMultipleItemInstancesNonSequential == false)
                {
                    item = order.Find(browsableItem.Number, true);
                }
                if (item != null && item.ItemDetails.Count > 1) item = null; //not supported
                if (item == null)
                {
                    item = new Item(order, browsableItem.Number);
                    item.ApplyDetails(browsableItem);
                    order.Add(item);
                }
                var itemModel = itemModelFactory.Create(item, onActionClicked, true);
                itemModel.ShowDeletePrompt = false;
                itemModel.AllowRightSwipe = false;
                itemModel.ItemTappedCommand = this.ItemTappedCommand;
                items.Add(itemModel);
            }
            resetMethod();
        }

        /// <summary>
        /// Tile actions on a cell are delegated to ItemActionHelper with this page's navigation,
        /// settings and order.
        /// </summary>
        private void onActionClicked(Item item, TileActionViewModel model)
        {
            var helper = new ItemActionHelper();
            helper.ShowItems(navigation, settings, order, item, model);
        }

        /// <summary>
        /// With the Browse header type, going back returns to the root page instead of the previous
        /// page.
        /// </summary>
        public override void BackMethod()
        {
            removeUnsavedItems();
            if (OnDone != null) OnDone(null);
            if (order.ParameterReader.TypeOfHeader == TypeOfHeader.Browse)
            {
                navigation.PopToRootAsync(false);
                return;
            }
            base.BackMethod();
        }

        /// <summary>
        /// Same sequence as BackMethod: drop unsaved items, signal OnDone, then navigate.
        /// </summary>
        private async void doneMethod()
        {
            removeUnsavedItems(); 
            if (OnDone != null) OnDone(null);
            if (order.ParameterReader.TypeOfHeader == TypeOfHeader.Browse)
            {
                navigation.PopToRootAsync(false);
                return;
            }
            base.BackMethod();
        }

        /// <summary>
        /// Items with an ID of zero or below have never been saved. FindAll returns a separate
        /// list, so removing from the order inside the loop does not disturb the iteration.
        /// </summary>
        protected void removeUnsavedItems()
        {
            //remove unsaved items from session
            foreach (var item in order.All().FindAll(x => x.ID <= 0))
            {
                order.Remove(item);
            }
        }

        /// <summary>
        /// A filter that has child filters opens a popup listing itself and its direct children;
        /// one without children applies at once. Tapping the active sort again flips its direction
        /// (1 to -1 and back), while a different sort starts ascending at 1.
        /// </summary>
        private async void onHotButtonTapped(HotButton button)
        {
            if (button.Filter != null)
            {
                if (!browsableItems.Filters.Collection.Any(x => x.ParentId == button.Filter.Id))
                {
                    filter = button.Filter;
                    updateVisibleItems();
                }
                else
                {
                    BrowseFilterPopup popup = new BrowseFilterPopup(browsableItems.Filters.Collection.FindAll(x => x.Id == button.Filter.Id || x.ParentId == button.Filter.Id), onFilterApplied);
                    await PopupNavigation.Instance.PushAsync(popup, false);
                }
            }
            if (button.Sort != null)
            {
                if (sort != null && sort.Id == button.Sort.Id) sort.Direction *= -1;
                else
                {
                    sort = button.Sort;
                    sort.Direction = 1;
                }
                updateVisibleItems();
                return;
            }
        }

        private bool cameraCanExecute()
        {
            return true;
        }

        public virtual void cameraMethod()
        {
            CameraScanVisible = true;
        }

        protected virtual void closeCameraMethod()
        {
            CameraScanVisible = false;
        }

        /// <summary>
        /// Null scan results are ignored.
        /// </summary>
        public async void cameraValueScanned(object obj)
        {
            if (obj == null) return;
            await onCameraValueScanned(obj);
        }

        /// <summary>
        /// The scanned value becomes SearchText while CameraScanPaused is set; the list is filtered
        /// by it when searchMethod next runs.
        /// </summary>
        public async Task onCameraValueScanned(object obj)
        {
            CameraScan.ScanResult result = obj as CameraScan.ScanResult;
            CameraScanPaused = true;
            SearchText = result.Value;
            CameraScanPaused = false;
        }

        /// <summary>
        /// Applies the current SearchText together with the existing filter and sort.
        /// </summary>
        private async void searchMethod()
        {
            updateVisibleItems();
        }

        /// <summary>
        /// The popup reports the chosen filter through onFilterApplied, which recomputes the list.
        /// </summary>
        private async void filterMethod()
        {
            BrowseFilterPopup popup = new BrowseFilterPopup(this.browsableItems.Filters.Collection, onFilterApplied);
            await PopupNavigation.Instance.PushAsync(popup, false);
        }

        /// <summary>
        /// The popup reports the chosen sort through onSortApplied, which recomputes the list.
        /// </summary>
        private async void sortMethod()
        {
            BrowseSortPopup popup = new BrowseSortPopup(this.browsableItems.Sorts, onSortApplied);
            await PopupNavigation.Instance.PushAsync(popup, false);
        }

        /// <summary>
        /// Clears all three criteria before recomputing, so every item is shown again, up to the
        /// MAX ITEMS cap.
        /// </summary>
        private async void resetMethod()
        {
            filter = null;
            sort = null;
            SearchText = "";
            updateVisibleItems();
        }

        private ItemBrowseFilter filter;
        private ItemBrowseSort sort;

        private void onFilterApplied(ItemBrowseFilter filter)
        {
            this.filter = filter;
            this.updateVisibleItems();
        }

        private void onSortApplied(ItemBrowseSort sort)
        {
            this.sort = sort;
            this.updateVisibleItems();
        }

        /// <summary>
        /// The filter and search term are applied first; matching keeps the order of the full list.
        /// The sort compares property values as strings, so "10" sorts before "9", and null values
        /// come first when ascending. A negative direction reverses every result, nulls included.
        /// </summary>
        private void updateVisibleItems()
        {
            List<ItemViewCellModel> found = items.FindAll(x => (filter == null || matchesFilter(x, filter)) && matchesTerm(x, SearchText));
            if (sort != null)
            {
                found.Sort((x, y) =>
                {
                    var val1 = getPropertyValue(x, sort.Field);
                    var val2 = getPropertyValue(y, sort.Field);
                    int result = 0;
                    if (val1 == null && val2 == null) result = 0;
                    else if (val1 == null) result = -1;
                    else if (val2 == null) result = 1;
                    else result = (val1.ToString()).CompareTo(val2.ToString());
                    if (sort.Direction < 0) result *= -1;
                    return result;
                });
            }
            // MAX ITEMS caps the count after sorting; zero or less means no cap.
            int maxItems = browsableItems.Parameters.GetParameterIntValue("MAX ITEMS");
            if (maxItems <= 0) maxItems = found.Count;
            VisibleItems = new List<ItemViewCellModel>(found.Take(maxItems));
            // Any list change ends the REMOVE ALL window for the previous ADD ALL.
            itemsAddedInBulk.Clear();

            //the whole list has changed so update everything
            NotifyPropertyChanged(null);
        }

        /// <summary>
        /// Case-insensitive substring match on the description, the number and the three UPC
        /// fields; an empty term matches every item. For example, "123" matches a UPC of "0123456".
        /// </summary>
        private bool matchesTerm(ItemViewCellModel model, string searchTerm)
        {
            if (string.IsNullOrEmpty(searchTerm)) return true;
            Item item = model.Item;
            if (item.Details.Description.ToLower().Contains(searchTerm.ToLower())) return true;
            if (item.Details.Number.ToLower().Contains(searchTerm.ToLower())) return true;
            if (item.Details.UPC1.ToLower().Contains(searchTerm.ToLower())) return true;
            if (item.Details.UPC2.ToLower().Contains(searchTerm.ToLower())) return true;
            if (item.Details.UPC3.ToLower().Contains(searchTerm.ToLower())) return true;
            return false;
        }

        /// <summary>
        /// The filter's Field names the property to read, and its string value must equal the
        /// filter's Id exactly, case included. A missing property or a null value never matches.
        /// </summary>
        private bool matchesFilter(ItemViewCellModel model, ItemBrowseFilter filter)
        {
            object val = getPropertyValue(model, filter.Field);
            if (val != null && val.ToString() == filter.Id) return true;
            return false;
        }

        /// <summary>
        /// Looks up a public property by name on the Item first and then on its Details. It returns
        /// null when neither has it, so such a field fails every filter and sorts as null.
        /// </summary>
        private object getPropertyValue(ItemViewCellModel model, string field)
        {
            object val = null;
            Item item = model.Item;
            PropertyInfo prop = item.GetType().GetProperty(field);
            if (prop != null)
            {
                val = prop.GetValue(item);
            }
            else
            {
                prop = item.Details.GetType().GetProperty(field);
                if (prop != null)
                {
                    val = prop.GetValue(item.Details);
                }
            }
            return val;
        }

    }
}
