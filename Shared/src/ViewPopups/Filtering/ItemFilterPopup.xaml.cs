using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Shared.Ordering.Auxiliary;

namespace Shared.ViewPopups.Filtering
{
    /// <summary>
    /// Picks at most one category, one filter and one sort for an item list; Apply reports them
    /// through the handler, which closes the popup.
    /// </summary>
    public partial class ItemFilterPopup : PopupPage
    {
        public ItemFilterPopup(List<Category> categories, Category category, List<string> filters, string currentFilter,
            List<string> sorts, string currentSort, ItemFilterPopupViewModel.OnFilterAppliedHandler onFilterApplied)
        {
            InitializeComponent();

            var viewModel = new ItemFilterPopupViewModel(categories, category, filters, currentFilter, sorts, currentSort);
            viewModel.OnFilterApplied = onFilterApplied;

            BindingContext = viewModel;
        }
    }
}
