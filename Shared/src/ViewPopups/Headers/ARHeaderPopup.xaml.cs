using Rg.Plugins.Popup.Pages;
using Shared.Ordering.Headers;
using Shared.ViewModels.Headers;
using static Shared.Delegates.Delegates;

namespace Shared.ViewPopups.Headers
{
    /// <summary>
    /// Options for one AR set of the home list: send and delete.
    /// </summary>
    public partial class ARHeaderPopup : PopupPage
    {
        ARHeaderPopupViewModel viewModel;

        /// <summary>
        /// Passed on to the view model, which raises it once the set is deleted.
        /// </summary>
        public OnHeaderDeletedDelegate OnHeaderDeleted
        {
            get { return viewModel.OnHeaderDeleted; }
            set { viewModel.OnHeaderDeleted = value; }
        }

        public ARHeaderPopup(AR ar)
        {
            InitializeComponent();

            viewModel = new ARHeaderPopupViewModel(ar);
            BindingContext = viewModel;
        }
    }
}
