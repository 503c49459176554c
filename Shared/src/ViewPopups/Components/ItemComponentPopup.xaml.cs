using Rg.Plugins.Popup.Pages;
using Shared.Ordering.Elements;
using Shared.ViewModels.Components;

namespace Shared.ViewPopups.Components
{
    /// <summary>
    /// Read-only list of the components an item is made of.
    /// </summary>
    public partial class ItemComponentPopup : PopupPage
    {
        public ItemComponentPopup(Item item)
        {
            InitializeComponent();

            BindingContext = new ComponentPopupViewModel(item);
        }
    }
}
