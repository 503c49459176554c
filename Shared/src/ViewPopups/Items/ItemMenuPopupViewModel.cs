/*
 * Popup view model built on the shared popup base and created for one ordering Item.
 */
using Shared.Ordering.Elements;
using Shared.ViewModels.Base;

namespace Shared.ViewPopups.Items
{
    public class ItemMenuPopupViewModel : BasePopupViewModel
    {
        #region Constructors

        public ItemMenuPopupViewModel(Item item)
        {

        }

        #endregion
    }
}
