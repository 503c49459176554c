/*
 * Option page that edits quantities in a list for one item's option. The view model is built from
 * the item, the option and two flags. When isTileVisible is true, the item tile the view model
 * creates is placed in gridItemTile; otherwise that grid is hidden. Back, done and modified events
 * are relayed to properties the opener sets after construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.ViewModels.Options;
using Shared.ViewModels.Options.Base;
using Shared.Views.Options.Interfaces;
using static Shared.Delegates.Delegates;

namespace Shared.Views.Options
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OptionListQtyView : MOBIContentPage, IOptionView
    {
        public OnDoneDelegate OnDone { get; set; }
        public OnBackDelegate OnBack { get; set; }
        public OnItemModifiedDelegate OnModified { get; set; }

        public ContentPage Page => this;

        public OptionListQtyView(Item item, Option option, bool keepAliveOnDone, bool isTileVisible)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            var viewModel = new OptionListQtyViewModel(Navigation, item, option, keepAliveOnDone, isTileVisible);
            if (isTileVisible) { gridItemTile.Children.Add(viewModel.CreateItemTile()); }
            else { gridItemTile.IsVisible = false; }
            BindingContext = viewModel;
            // Forwarded through lambdas so handlers assigned after construction are still reached.
            viewModel.OnBack = () => OnBack?.Invoke();
            // Whatever the view model reports on done is dropped; the opener always receives the
            // option this page was built for.
            viewModel.OnDone = (x) => OnDone?.Invoke(option);
            viewModel.OnModified = (modified) => OnModified?.Invoke(modified);
        }

        /// <summary>
        /// Switches EnableSaving on the view model bound in the constructor.
        /// </summary>
        public void ApplySaveFunctionality(bool enabled)
        {
            (BindingContext as BaseOptionViewModel).EnableSaving = enabled;
        }
    }
}
