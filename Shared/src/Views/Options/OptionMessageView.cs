/*
 * Shows an option's message page: the constructor builds an OptionMessageViewModel over the page's
 * grid, optionally shows the item tile, and forwards the view model's back and done callbacks to
 * this page's OnBack and OnDone.
 */
using Shared.Controls.Buttons;
using Shared.Controls.Entries;
using Shared.Controls.Panels;
using Shared.Delegates;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.ViewModels.Options;
using Shared.ViewModels.Options.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.Views.Options
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OptionMessageView : Controls.Pages.MOBIContentPage, Interfaces.IOptionView
    {
        public Delegates.Delegates.OnDoneDelegate OnDone { get; set; }
        public Delegates.Delegates.OnBackDelegate OnBack { get; set; }

        public ContentPage Page { get { return this; } }

        public OptionMessageView(Item item, Option option, bool keepAliveOnDone, bool isTileVisible)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            var viewModel = new OptionMessageViewModel(Navigation, item, option, gridView, keepAliveOnDone, isTileVisible);

            // The view model builds the tile only when it is visible; otherwise the tile container
            // is hidden.
            if (isTileVisible) gridItemTile.Children.Add(viewModel.CreateItemTile());
            else gridItemTile.IsVisible = isTileVisible;

            BindingContext = viewModel;

            // These lambdas read OnBack and OnDone when they run, so handlers assigned after
            // construction are still called.
            viewModel.OnBack = () => { OnBack?.Invoke(); };
            // The view model's argument is ignored, and the constructor's option is always
            // reported.
            viewModel.OnDone = (obj) => { OnDone?.Invoke(option); };
        }

        /// <summary>
        /// Reaches the view model through BindingContext, since the page keeps no field for it.
        /// </summary>
        public void ApplySaveFunctionality(bool enabled)
        {
            (BindingContext as BaseOptionViewModel).EnableSaving = enabled;
        }

    }
}
