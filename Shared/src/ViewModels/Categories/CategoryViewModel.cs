/*
 * Shows one level of a category tree and handles drilling down through it. The constructor wraps
 * each Category in a cell model and wires it to this view model's shared commands. The full list
 * is kept in all, and the visible, search-filtered list in Categories. sequence holds the
 * categories chosen on earlier screens. Tapping a cell adds it to that path, then either fetches
 * the next level of subcategories or loads items for the path; subclasses choose which screen is
 * pushed. Selected cells can also be bulk-added to the order, after which addSelectedComplete lets
 * subclasses react.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;

using AirServices.DTO.Responses;
using Shared.ViewModels.Base;
using Shared.Commands;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers;
using Shared.Ordering.Auxiliary;
using Shared.Views.Items;
using Shared.Views.Ordering;
using Shared.WebApi;
using Shared.Helpers.Navigation;
using System.Collections.ObjectModel;
using Shared.ViewCellModels.Categories;
using Shared.WebApi.Objects;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Views.Dashboards;
using Shared.Views.Categories;
using Shared.Extensions;

namespace Shared.ViewModels.Categories
{
    public class CategoryViewModel : BaseViewModel
    {
        /// <summary>
        /// May be null; the constructor then builds a default ParameterReader.
        /// </summary>
        protected Order order = null;

        protected ParameterReader parameterReader = null;

        protected Setup.SettingsReader settingsReader = null;

        #region BINDINGS

        /// <summary>
        /// Categories picked on earlier screens, root first; each tap or bulk add appends one
        /// category to a copy of it to form the request path.
        /// </summary>
        List<Category> sequence = new List<Category>();
        /// <summary>
        /// Full, unfiltered cell list. Search rebuilds Categories from it, and a deletion removes
        /// the cell from both lists so it cannot reappear after the filter is cleared.
        /// </summary>
        List<CategoryViewCellModel> all = new List<CategoryViewCellModel>();
        public ObservableCollection<CategoryViewCellModel> Categories { get; set; } = new ObservableCollection<CategoryViewCellModel>();

        /// <summary>
        /// Exact comparison with "dashboard", the same test DoneText and doneMethod use.
        /// </summary>
        public virtual bool ShowDoneButton { get { if (settingsReader.HomeScreen == "dashboard") { return true; } else { return false; } } }
        public virtual ImageSource DoneImage { get { return ImageSource.FromResource("Shared.Resources.Images.circle_meta.png"); } }
        public virtual string DoneText { get { if (settingsReader.HomeScreen == "dashboard") { return "TO DASHBOARD"; } else { return "DONE"; } } }

        /// <summary>
        /// Checked against all, not the filtered list, so the checkbox column stays even when a
        /// search hides every selectable cell.
        /// </summary>
        public virtual bool ShowCheckBox { get { return all.Any(x => x.IsSelectable); } }
        public virtual bool ShowAddButton { get { return false; } }

        private bool allSelected = false;
        /// <summary>
        /// Also raises AllUnselected, which is derived from this property and has no notification
        /// of its own.
        /// </summary>
        public bool AllSelected { get { return allSelected; } set { if (allSelected != value) { allSelected = value; NotifyPropertyChanged("AllSelected"); NotifyPropertyChanged("AllUnselected"); } } }
        public bool AllUnselected { get { return !AllSelected; } }
        public double SelectAllColumnWidth { get { return ShowCheckBox ? 70 : 0; } }
        /// <summary>
        /// Computed and counts only visible cells, so code that changes a cell's Selected must
        /// raise AddAllRowHeight itself, as the select handlers do.
        /// </summary>
        public double AddAllRowHeight { get { return Categories.Any(x => x.Selected) ? 60 : 0; } }

        #endregion

        public TapCommand DoneCommand { get; set; }

        public TapCommand CategoryTappedCommand { get; set; }
        public TapCommand CategorySelectedCommand { get; set; }
        public TapCommand CategorySwipedCommand { get; set; }

        public TapCommand SelectAllCommand { get; set; }
        public TapCommand AddSelectedCommand { get; set; }

        public Command TextChangedCommand { get; set; }

        #region CONSTRUCTOR

        public CategoryViewModel(INavigation navigation, Order order, CategorySet categorySet, List<Category> categories, List<Category> previous = null) : base(navigation)
        {
            this.order = order;

            // A null order is allowed here; the reader is then built without order parameters.
            if (order != null)
            { parameterReader = new ParameterReader(order.Parameters); }
            else
            { parameterReader = new ParameterReader(); }

            settingsReader = new Setup.SettingsReader(settings);

            TextChangedCommand = new Command(searchTextChanged);

            SelectAllCommand = new TapCommand(selectAllMethod, 1000);
            AddSelectedCommand = new TapCommand(addSelectedMethod, 1000);

            CategoryTappedCommand = new TapCommand(categoryTappedCommand, 1000);
            CategorySelectedCommand = new TapCommand(categorySelectedCommand, 1000);
            CategorySwipedCommand = new TapCommand(categorySwipedCommand, 1000);

            DoneCommand = new TapCommand(doneMethod, 1000);

            // Builds one cell per category in input order and gives every cell the same command
            // instances, so a tap on any row reaches this view model with that row's cell model as
            // the parameter.
            foreach (Category category in categories)
            {
                CategoryViewCellModel viewCell = new CategoryViewCellModel(category);
                viewCell.CategoryTappedCommand = CategoryTappedCommand;
                viewCell.CheckboxTappedCommand = CategorySelectedCommand;
                viewCell.SwipeRightCommand = CategorySwipedCommand;
                all.Add(viewCell);
            }

            Categories.AddRange(all);

            // previous is copied, so later appends to the path never change the caller's list.
            if (previous != null)
            { sequence.AddRange(previous); }
        }

        /// <summary>
        /// Case-insensitive substring match on Description: the text "bev" keeps "Beverages" and
        /// "Soft Beverages". Null or empty text restores every cell.
        /// </summary>
        void searchTextChanged(object obj)
        {
            string searchText = ((obj != null) ? obj.ToString() : "");

            ObservableCollection<CategoryViewCellModel> list = new ObservableCollection<CategoryViewCellModel>();

            if (string.IsNullOrEmpty(searchText))
            { list.AddRange(all); }
            else
            { list.AddRange(all.FindAll(x => x.Description.ToLower().Contains(searchText.ToLower()))); }

            // A new collection is assigned instead of editing the old one, and the auto-property
            // raises nothing, so the explicit notification below is what makes the list rebind.
            Categories = list;

            NotifyPropertyChanged("Categories");
        }

        #endregion

        #region CLASS METHODS

        /// <summary>
        /// Empty here; subclasses override it to push the screen for the next category level.
        /// </summary>
        protected virtual async Task showNextCategoryScreen(CategorySet categorySet, List<Category> categories, List<Category> newSequence)
        {
        }

        /// <summary>
        /// Empty here; subclasses override it to push the item list for the tapped category.
        /// </summary>
        protected virtual async Task showItemListScreen(Category category, Filter filter, ItemSetDisplay itemSetDisplay, List<ItemDetail> itemDetails)
        {
        }

        #endregion

        #region COMMAND METHODS

        /// <summary>
        /// Toggles one cell only; AllSelected is left as it is.
        /// </summary>
        private async void categorySelectedCommand(object obj)
        {
            if (obj == null)
            { return; }

            CategoryViewCellModel selected = obj as CategoryViewCellModel;

            selected.Selected = !selected.Selected;

            NotifyPropertyChanged("AddAllRowHeight");
        }

        /// <summary>
        /// Only deletable cells react. After confirmation, the category is deleted through the web
        /// API while the wait screen is up. On success the cell leaves both lists; on failure an
        /// alert is shown and the lists stay unchanged.
        /// </summary>
        private async void categorySwipedCommand(object obj)
        {
            if (obj == null)
            { return; }

            CategoryViewCellModel viewCell = obj as CategoryViewCellModel;

            if (!viewCell.IsDeletable)
            { return; }

            if (await Application.Current.MainPage.DisplayAlert("Delete?", "Are you sure you want to delete this category?", "Yes", "No"))
            {
                await ShowWaitScreen("Removing category...");

                WebApiCategory webApi = new WebApiCategory(settings);

                bool  success = await webApi.Delete(settings.User, order, viewCell.Category);

                await HideWaitScreen();

                if (success)
                {
                    all.Remove(viewCell);
                    Categories.Remove(viewCell);
                }
                else
                { await DisplayAlert("Failed to Delete", "Sorry, but we were unable to delete your category.  Please try again, or contact support of the problem persists.", "Okay"); }
            }
        }

        /// <summary>
        /// Example: sequence [A] and tapped B give the path [A, B]. If B has subcategories, they
        /// are fetched for that path; a non-empty result pushes the next category screen and
        /// returns. Otherwise items for the path are loaded.
        /// </summary>
        private async void categoryTappedCommand(object obj)
        {
            if (obj == null)
            { return; }

            CategoryViewCellModel selected = obj as CategoryViewCellModel;

            Category category = selected.Category;

            List<Category> newSequence = new List<Category>();
            newSequence.AddRange(sequence);
            newSequence.Add(category);

            if (category.HasSubcategories)
            {
                await ShowWaitScreen("retrieving lists...");

                WebApiCategory webApi = new WebApiCategory(settings);

                CategoryResponseRev response = await webApi.Get(settings.User, order, newSequence);

                // An empty subcategory result falls through to loading items, so such a category
                // still opens its items.
                if (response.Categories.Count > 0)
                {
                    await showNextCategoryScreen(response.CategorySet, response.Categories, newSequence);
                    await HideWaitScreen();

                    return;
                }
            }

            if (category.ID == "*")
            { await ShowWaitScreen("Loading ALL ITEMS.\r\n\r\n\r\n\r\nThis could take up to 60 seconds..."); }
            else
            { await ShowWaitScreen("retrieving items..."); }

            // Browse sends every category ID on the path as a keyword: the path [A, B] gives
            // keywords ["A", "B"]. The browse view is pushed only when both the response and its
            // item list are non-null; otherwise the wait screen just closes.
            if (category.BrowseResults)
            {
                BrowseRequestParameters parameters = new BrowseRequestParameters();
                parameters.Keywords = new List<string>();

                foreach (Category c in newSequence)
                { parameters.Keywords.Add(c.ID); }

                WebApiItem webApi = new WebApiItem(settings);

                ItemBrowseResponse response = await webApi.Browse(settings.User, order, parameters);

                if (response != null && response.BrowsableItems != null)
                { await navigation.PushAsync(new ItemBrowseView(order, response.BrowsableItems), false); }
            }
            else
            {
                // The search filters by the whole path, and the item list is shown for its last
                // category, the one just tapped.
                Filter filter = new Filter(newSequence);

                WebApiItem webApi = new WebApiItem(settings);

                ItemSearchResponseRev response = await webApi.Search(settings.User, order, filter, "");

                await showItemListScreen(newSequence.Last(), filter, response.ItemSetDisplay, response.ItemDetails);
            }

            await HideWaitScreen();
        }

        /// <summary>
        /// Flips AllSelected and applies it only to visible cells, so a search narrows what
        /// select-all affects.
        /// </summary>
        private async void selectAllMethod(object obj)
        {
            AllSelected = !AllSelected;

            foreach (CategoryViewCellModel cell in Categories)
            { cell.Selected = AllSelected; }

            NotifyPropertyChanged("AddAllRowHeight");
        }

        /// <summary>
        /// Works on visible, selected cells. Each selected category is searched with the current
        /// path plus that category. Items are merged by Number and the first one wins, so an item
        /// found in A and B, with A listed first, keeps ListId A. Items already on the order are
        /// skipped; the rest are created, saved and added.
        /// </summary>
        private async void addSelectedMethod(object obj)
        {
            if (!await DisplayAlert("Add Selected?", "Are you sure you want to add all items from the selected categories?\r\n\r\nThis could potentially take some time.\r\n\r\nWhen this process is complete, you will be returned to your order.", "Yes", "No"))
            { return; }

            await ShowWaitScreen("Retrieving items from all selected categories...");

            Dictionary<string, ItemDetail> allItemDetails = new Dictionary<string, ItemDetail>();

            foreach (CategoryViewCellModel cell in Categories)
            {
                if (cell.Selected)
                {
                    Category category = cell.Category;

                    await ShowWaitScreen("Retrieving items from all selected categories...\r\n " + category.Description);

                    await Task.Delay(250);

                    List<Category> newSequence = new List<Category>();
                    newSequence.AddRange(sequence);
                    newSequence.Add(category);

                    WebApiItem webApi = new WebApiItem(settings);

                    ItemSearchResponseRev response = await webApi.Search(settings.User, order, new Filter(newSequence), "");

                    if (response.ItemDetails.Count > 0)
                    {
                        foreach (ItemDetail itemDetail in response.ItemDetails)
                        {
                            // Duplicate numbers across categories are dropped, and ListId is set
                            // only on the kept detail.
                            if (!allItemDetails.ContainsKey(itemDetail.Number))
                            {
                                itemDetail.ListId = category.ID;

                                allItemDetails.Add(itemDetail.Number, itemDetail);
                            }
                        }
                    }
                }
            }

            await ShowWaitScreen("Adding " + allItemDetails.Count.ToString() + " items to your order...");

            await Task.Delay(250);

            foreach (ItemDetail itemDetail in allItemDetails.Values)
            {
                // Skips numbers the order already contains, so running the bulk add again creates
                // no duplicates.
                if (order.Find(itemDetail.Number, false) == null)
                {
                    Item item = new Item(order, itemDetail.Number);

                    item.ApplyDetails(itemDetail);

                    // Records on the item the category it was collected from, before it is saved.
                    item.ListId = itemDetail.ListId;

                    item.Save(true);

                    order.Add(item);
                }
            }

            // One notification after the whole batch rather than one per item.
            order.NotifyItemModified(null);

            await HideWaitScreen();

            addSelectedComplete();
        }

        /// <summary>
        /// Hook run after the bulk add has finished and the wait screen has closed; empty here.
        /// </summary>
        protected virtual void addSelectedComplete()
        { }

        /// <summary>
        /// Returns to OrderDashboardView when the home screen setting is "dashboard", otherwise to
        /// OrderView, then pops one more page off the navigation stack.
        /// </summary>
        public async void doneMethod()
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
        }

        #endregion
    }
}
