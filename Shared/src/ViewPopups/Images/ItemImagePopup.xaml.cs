using Rg.Plugins.Popup.Pages;
using Shared.Ordering.Elements;
using Shared.ViewModels.Images;

namespace Shared.ViewPopups.Images
{
    /// <summary>
    /// Shows an item's images, one at a time with a swipe between them.
    /// </summary>
    public partial class ItemImagePopup : PopupPage
    {
        public ItemImagePopup(Item item)
        {
            InitializeComponent();

            BindingContext = new ImagePopupViewModel(item);
        }
    }
}
