/*
 * Shows the detail page for one item of an order. A factory builds the view model from the order,
 * item and postLookupPopUp flag, and the model's item tile goes into the grid. The page then
 * forwards the model's done, deleted and modified callbacks to its own delegate properties.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Shared.Controls.Buttons;
using Shared.Controls.Pages;
using Shared.Controls.Panels;
using Shared.Delegates;
using Shared.Ordering.Elements;
using Shared.ViewModels.Ordering;
using Shared.ViewModels.Ordering.Factories;
using Shared.Ordering.Headers;

namespace Shared.Views.Ordering.Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailView : MOBIContentPage
    {
        /// <summary>
        /// Callers set these after construction. The wrappers read them only when the view model
        /// fires, so a handler left null silently drops that event.
        /// </summary>
        public Delegates.Delegates.OnDoneDelegate OnDone { get; set; }
        public Delegates.Delegates.OnItemDeletedDelegate OnItemDeleted { get; set; }
        public Delegates.Delegates.OnItemModifiedDelegate OnItemModified { get; set; }

        public DetailView(Shared.Ordering.Headers.Order order, Item item, bool postLookupPopUp = false)
        {
            // Must run first so gridItemTile exists before the tile is added below.
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            
            DetailViewModelFactory factory = new DetailViewModelFactory(order);
            DetailViewModel viewModel = factory.Create(Navigation, item, postLookupPopUp);

            gridItemTile.Children.Add(viewModel.CreateItemTile());

            BindingContext = viewModel;

            // The lambda looks up OnDone at call time, so a handler assigned after the constructor
            // is still reached.
            viewModel.OnDone = ((obj) => {
                if (OnDone != null)
                    OnDone(obj);
            });

            viewModel.OnItemDeleted = ((_item) => {
                if (OnItemDeleted != null)
                    OnItemDeleted(_item);
            });
            viewModel.OnItemModified = ((_item) => {
                if (OnItemModified != null)
                    OnItemModified(_item);
            });
        }

        /// <summary>
        /// This and focusDismissed have no body, so calling either has no effect.
        /// </summary>
        void focusRequested()
        {
        }

        void focusDismissed()
        {
        }
    }
}
