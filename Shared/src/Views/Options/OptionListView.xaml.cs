/*
 * Shows an option list screen for one item. The constructor builds an OptionListViewModel, shows
 * its item tile when requested, binds it, and passes the view model's back and done callbacks on
 * to this page's OnBack and OnDone. The relay lambdas read those handlers only when invoked, so
 * callers may assign them after construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Shared.Controls.Pages;
using Shared.Helpers;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.ViewCells.Options;
using Shared.Views.Options.Interfaces;
using Shared.ViewModels.Options;
using Shared.ViewModels.Options.Base;
using Shared.Delegates;

namespace Shared.Views.Options
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OptionListView : MOBIContentPage, IOptionView
    {
        public Delegates.Delegates.OnDoneDelegate OnDone { get; set; }
        public Delegates.Delegates.OnBackDelegate OnBack { get; set; }

        public ContentPage Page => this;

        public OptionListView(Item item, Option option, bool keepAliveOnDone, bool isTileVisible)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            var viewModel = new OptionListViewModel(Navigation, item, option, keepAliveOnDone, isTileVisible);
            if (isTileVisible) { gridItemTile.Children.Add(viewModel.CreateItemTile()); }
            else { gridItemTile.IsVisible = isTileVisible; }
            BindingContext = viewModel;
            viewModel.OnBack = () => { OnBack?.Invoke(); };
            // The view model's argument is ignored, and OnDone always receives the option given to
            // the constructor.
            viewModel.OnDone = (x) => { OnDone?.Invoke(option); };
        }

        /// <summary>
        /// Turns saving on or off on the view model bound in the constructor.
        /// </summary>
        public void ApplySaveFunctionality(bool enabled)
        {
            (BindingContext as BaseOptionViewModel).EnableSaving = enabled;
        }
    }
}
