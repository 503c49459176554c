/*
 * Backs a popup where the user picks at most one category, one filter and one sort column with a
 * direction, then applies them. The constructor wraps the given categories, filter strings and
 * sort strings in cell models and restores the current choices. Category cells send their taps
 * back through this view model's category commands, and list taps arrive through ItemTapped. The
 * row-height properties size the layout from the list counts. applyMethod reads the current
 * selections and passes them to OnFilterApplied, which has to be assigned before Apply runs
 * because it is invoked without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Ordering.Auxiliary;
using Xamarin.Forms;
using Shared.ViewCellModels.Categories;
using Shared.Commands;
using Newtonsoft.Json;
using Shared.Ordering.Enums;
using SignaturePad.Forms;
using Shared.ViewModels.Base;

namespace Shared.ViewPopups.Filtering
{
    public class ItemFilterPopupViewModel : BasePopupViewModel
    {
        /// <summary>
        /// The category is null when none is selected, the filter is empty when none is selected,
        /// and the sort is the chosen sort's text with " ASC" or " DESC" appended, or empty.
        /// </summary>
        public delegate void OnFilterAppliedHandler(Category category, string filter, string sort);
        public OnFilterAppliedHandler OnFilterApplied;

        public List<CategoryViewCellModel> Categories { get; set; } = new List<CategoryViewCellModel>();
        public List<FilterViewCellModel> Filters { get; set; } = new List<FilterViewCellModel>();
        public List<SortViewCellModel> Sorts { get; set; } = new List<SortViewCellModel>();

        public bool HasFilters
        {
            get
            {
                if (Filters.Count > 0)
                    return true;

                return false;
            }
        }

        public bool HasCategories
        {
            get
            {
                if (Categories.Count > 0)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// The single selected category cell, or null. categorySelectedMethod keeps it in step with
        /// the cells' Selected flags.
        /// </summary>
        private CategoryViewCellModel previouslySelectedCategory;
        /// <summary>
        /// Star-sized only with at least two categories. FillerRowHeight is its exact complement,
        /// so exactly one of the two rows takes the remaining space.
        /// </summary>
        public GridLength CategoryRowHeight
        {
            get
            {
                if(Categories.Count > 1)
                    return new GridLength(1, GridUnitType.Star);

                return new GridLength(0);
            }
        }

        public GridLength FillerRowHeight
        {
            get
            {
                if (Categories.Count <= 1) //less than 2 categories
                    return new GridLength(1, GridUnitType.Star);

                return new GridLength(0);
            }
        }

        /// <summary>
        /// Absolute height of 47 units per filter plus a fixed margin that is larger on iOS: 3
        /// filters give 3*47+60=201 on iOS and 171 elsewhere, and no filters collapse the row to 0.
        /// </summary>
        public GridLength FilterRowHeight
        {
            get
            {
                if (Filters.Count > 0)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                        return new GridLength((Filters.Count * 47) + 60);

                    return new GridLength((Filters.Count * 47) + 30);
                }

                return new GridLength(0);
            }
        }

        /// <summary>
        /// Same sizing as FilterRowHeight, counted over the sorts.
        /// </summary>
        public GridLength SortRowHeight
        {
            get
            {
                if (Sorts.Count > 0)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                        return new GridLength((Sorts.Count * 47) + 60);

                    return new GridLength((Sorts.Count * 47) + 30);
                }

                return new GridLength(0);
            }
        }

        public TapCommand CategorySelectedCommand { get; set; }
        public TapCommand CategoryTappedCommand { get; set; }
        public TapCommand DoneCommand { get; set; }
        public TapCommand ApplyCommand { get; set; }
        public Command ItemTapped { get; set; }

        public ItemFilterPopupViewModel(List<Category> categories, Category category, List<string> filters, string currentFilter, List<string> sorts, string currentSort)
        {
            ItemTapped = new Xamarin.Forms.Command(itemTappedMethod);
            DoneCommand = new TapCommand(doneMethod, 1000);
            ApplyCommand = new TapCommand(applyMethod, 1000);
            CategoryTappedCommand = new TapCommand(categoryTappedMethod, 0);
            CategorySelectedCommand = new TapCommand(categorySelectedMethod, 0);

            //setup categories
            foreach (Category c in categories)
            {
                // Every passed category is flagged selectable before it is wrapped. Both its row
                // tap and its checkbox tap point at this popup's commands, so the selection is
                // managed here.
                c.IsSelectable = true;
                Categories.Add(new CategoryViewCellModel(c));
                Categories.Last().CategoryTappedCommand = this.CategoryTappedCommand;
                Categories.Last().CheckboxTappedCommand = this.CategorySelectedCommand;

                // Matching is by ID, so the passed category need not be the same instance; a null
                // category leaves nothing selected.
                if (category != null && c.ID == category.ID)
                {
                    this.previouslySelectedCategory = Categories.Last();
                    this.previouslySelectedCategory.Selected = true;
                }
            }

            //setup filters
            foreach (string filter in filters)
            {
                // A filter starts selected when its text equals currentFilter exactly.
                Filters.Add(new FilterViewCellModel()
                {
                    Selected = (currentFilter == filter),
                    Text = filter
                });
            }

            //setup sorts
            foreach (string sortText in sorts)
            {
                Sorts.Add(new SortViewCellModel()
                {
                    Text = sortText,
                });
            }

            // The current sort is matched by substring in list order, so "Price DESC" selects the
            // first sort whose text it contains, such as "Price". The direction comes from whether
            // the string contains "ASC", so "Price DESC" sets descending.
            var selectedSort = Sorts.FirstOrDefault(x => currentSort.Contains(x.Text));

            if (selectedSort != null)
            {
                if (currentSort.Contains("ASC"))
                    selectedSort.SetAscending();
                else
                    selectedSort.SetDescending();
            }
        }

        private void doneMethod()
        {
            this.BackMethod();
        }

        private void applyMethod()
        {
            // Only the first selected entry of each list is used; itemTappedMethod clears the
            // others whenever one becomes selected.
            var filter = Filters.FirstOrDefault(x => x.Selected);
            var sort = Sorts.FirstOrDefault(x => x.Selected);

            string filterString = "";
            string sortString = "";

            if (filter != null)
                filterString = filter.Text;

            if (sort != null)
                sortString = sort.SortText;

            // The category is read from the tracked cell rather than by scanning Categories.
            OnFilterApplied.Invoke(previouslySelectedCategory?.Category, filterString, sortString);
        }

        private async void categorySelectedMethod(object obj)
        {
            if (obj == null)
                return;

            var selectedCat = obj as CategoryViewCellModel;

            // Tapping the already selected category deselects it and leaves no category. Any other
            // tap moves the single selection to the tapped cell.
            if (selectedCat == previouslySelectedCategory)
            {
                previouslySelectedCategory.Selected = false;
                previouslySelectedCategory = null;
            }
            else
            {
                if (previouslySelectedCategory != null)
                    previouslySelectedCategory.Selected = false;

                selectedCat.Selected = true;
                previouslySelectedCategory = selectedCat;
            }
        }

        private async void categoryTappedMethod(object obj)
        {
            // Row taps and checkbox taps share the same toggle logic.
            this.categorySelectedMethod(obj);
        }

        private async void itemTappedMethod(object obj)
        {
            // This is an exact runtime type check, so any other item is treated as a sort cell.
            if (obj.GetType() == typeof(FilterViewCellModel))
            {
                //filters
                FilterViewCellModel fvcm = obj as FilterViewCellModel;
                // The filter is toggled first, and the others are cleared only if it ended up
                // selected, so tapping the selected filter leaves none selected.
                fvcm.Selected = !fvcm.Selected;

                if (fvcm.Selected)
                {
                    foreach (FilterViewCellModel f in Filters)
                    {
                        if (f != fvcm)
                            f.Selected = false;
                    }
                }

                NotifyPropertyChanged("Filters");
                return;
            }
            else
            {
                //sorts
                SortViewCellModel svcm = obj as SortViewCellModel;

                // Repeated taps on one sort go from unselected to ascending, then to descending,
                // then back to unselected.
                if (!svcm.Selected)
                {
                    svcm.SetAscending();
                }
                else if (svcm.IsAscending)
                {
                    svcm.SetDescending();
                }
                else
                {
                    svcm.Clear();
                }

                // Every other sort is cleared, so at most one sort stays selected.
                foreach (SortViewCellModel s in Sorts)
                {
                    if (s != svcm)
                        s.Clear();
                }

                // Raises a change for the whole list property on top of each cell's own
                // notifications.
                NotifyPropertyChanged("Sorts");
                return;
            }
        }
    }
}
