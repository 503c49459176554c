using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Shared.WebApi.Objects;

namespace Shared.ViewPopups.Filtering
{
    /// <summary>
    /// Picks one browse filter from the list given; Apply hands it back and closes.
    /// </summary>
    public partial class BrowseFilterPopup : PopupPage
    {
        public BrowseFilterPopup(List<ItemBrowseFilter> filters, OnBrowseFilterAppliedHandler onFilterApplied)
        {
            InitializeComponent();

            BindingContext = new BrowseFilterViewModel(filters, onFilterApplied);
        }
    }
}
