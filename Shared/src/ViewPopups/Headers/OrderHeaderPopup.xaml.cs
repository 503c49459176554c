using Rg.Plugins.Popup.Pages;
using Shared.Ordering.Headers;
using Shared.ViewModels.Headers;
using static Shared.Delegates.Delegates;

namespace Shared.ViewPopups.Headers
{
    /// <summary>
    /// Options for one order of the home list: instructions, send, printing and delete.
    /// </summary>
    public partial class OrderHeaderPopup : PopupPage
    {
        OrderHeaderPopupViewModel viewModel;

        /// <summary>
        /// Passed on to the view model, which raises it once the order is deleted.
        /// </summary>
        public OnHeaderDeletedDelegate OnHeaderDeleted
        {
            get { return viewModel.OnHeaderDeleted; }
            set { viewModel.OnHeaderDeleted = value; }
        }

        public OrderHeaderPopup(Order order)
        {
            InitializeComponent();

            viewModel = new OrderHeaderPopupViewModel(order);

            // The instructions entry is offered only when the order type names one.
            gridMeta.IsVisible = !string.IsNullOrEmpty(viewModel.MetaText);

            BindingContext = viewModel;
        }
    }
}
