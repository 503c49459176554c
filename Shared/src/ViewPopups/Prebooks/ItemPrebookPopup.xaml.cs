using Rg.Plugins.Popup.Pages;
using Shared.Ordering.Elements;
using Shared.ViewModels.Base;

namespace Shared.ViewPopups.Prebooks
{
    /// <summary>
    /// Read-only list of an item's prebooked (forced out) quantities by date.
    /// </summary>
    public partial class ItemPrebookPopup : PopupPage
    {
        public ItemPrebookPopup(Item item)
        {
            InitializeComponent();

            lstPrebooks.ItemsSource = item.Details.ForceOutList;

            // Only the close button binds, to the base popup's BackCommand.
            BindingContext = new BasePopupViewModel();
        }
    }
}
