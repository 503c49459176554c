/*
 * Shows an option list for an item as a page with no navigation bar, driven by a view model the
 * constructor creates and binds to. The view model's back and done callbacks are forwarded to the
 * page's own OnBack and OnDone. ApplySaveFunctionality later toggles saving by casting the binding
 * context to BaseOptionViewModel.
 */
using Shared.Controls.Buttons;
using Shared.Controls.Panels;
using Shared.ViewModels.Options;
using Shared.ViewModels.Options.Base;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Controls.Pages;
using static Shared.Delegates.Delegates;
using Shared.Views.Options.Interfaces;
using Shared.Controls.Entries;

namespace Shared.Views.Options
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OptionListTextView : ELRANEXContentPage, IOptionView
    {
        // events ---------------------------------------------------------------------------------------
        public OnDoneDelegate   OnDone              { get; set; }
        public OnBackDelegate   OnBack              { get; set; }

        // interfaces -----------------------------------------------------------------------------------
        public ContentPage Page => this;

        // constructors ---------------------------------------------------------------------------------
        public OptionListTextView(Item item, Option option, bool keepAliveOnDone, bool isTileVisible)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            var vm = new OptionListTextViewModel(Navigation, item, option, keepAliveOnDone, isTileVisible);

            if (isTileVisible)
            {
                // The tile comes from the view model, so the view model must be created before
                // this step.
                gridItemTile.Children.Add(vm.CreateItemTile());
            }
            else
            {
                // isTileVisible is false here, so this hides the tile grid.
                gridItemTile.IsVisible = isTileVisible;
            }

            BindingContext = vm;

            // OnBack is read when the callback runs, so a handler assigned after construction
            // still receives it.
            vm.OnBack = () =>
            {
                OnBack?.Invoke();
            };

            vm.OnDone = (obj) =>
            {
                // The view model's argument is ignored; the option captured from the constructor
                // is reported instead.
                OnDone?.Invoke(option);
            };
        }

        // functions - extentions -----------------------------------------------------------------------
        public void ApplySaveFunctionality(bool enabled)
        {
            (BindingContext as BaseOptionViewModel).EnableSaving = enabled;
        }
    }
}
