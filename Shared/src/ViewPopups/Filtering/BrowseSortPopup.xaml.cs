using Rg.Plugins.Popup.Pages;
using Shared.WebApi.Objects;

namespace Shared.ViewPopups.Filtering
{
    /// <summary>
    /// Picks one browse sort: a first tap sorts ascending, a second descending, a third clears.
    /// </summary>
    public partial class BrowseSortPopup : PopupPage
    {
        public BrowseSortPopup(ItemBrowseSorts sorts, OnBrowseSortAppliedHandler onSortApplied)
        {
            InitializeComponent();

            BindingContext = new BrowseSortViewModel(sorts, onSortApplied);
        }
    }
}
