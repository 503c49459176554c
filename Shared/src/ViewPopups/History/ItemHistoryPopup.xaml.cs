using Rg.Plugins.Popup.Pages;
using Shared.Ordering.Elements;
using Shared.ViewModels.History;

namespace Shared.ViewPopups.History
{
    /// <summary>
    /// Read-only list of an item's earlier orders.
    /// </summary>
    public partial class ItemHistoryPopup : PopupPage
    {
        public ItemHistoryPopup(Item item)
        {
            InitializeComponent();

            BindingContext = new HistoryPopupViewModel(item);
        }
    }
}
