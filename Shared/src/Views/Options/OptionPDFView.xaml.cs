/*
 * Presents one option's PDF document: the constructor builds an OptionPDFViewModel over the page's
 * grid, optionally shows the owning item's tile, and relays the view model's back and done
 * callbacks to the page's own OnBack and OnDone delegates. ApplySaveFunctionality later toggles
 * saving on the bound view model, so it relies on the constructor having set BindingContext first.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Shared.Controls.Pages;
using Shared.ServiceInterfaces;
using Shared.ViewModels.Options;
using static Shared.Delegates.Delegates;
using Shared.Controls.Buttons;
using Shared.Views.Options.Interfaces;
using Shared.ViewModels.Options.Base;

namespace Shared.Views.Options
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OptionPDFView : ELRANEXContentPage, IOptionView
    {
        public OnDoneDelegate OnDone { get; set; }
        public OnBackDelegate OnBack { get; set; }

        public ContentPage Page => this;

        /// <summary>
        /// The constructor of the PDF Option view.
        /// </summary>
        /// <param name="item">The owning item of the option.</param>
        /// <param name="option">The option whose PDF document will be displayed.</param>
        /// <param name="isTileVisible">Whether or not the item tile is visible.</param>
        public OptionPDFView(Shared.Ordering.Elements.Item item, Shared.Ordering.Elements.Auxiliary.Option option, bool keepAliveOnDone, bool isTileVisible)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            var deviceProperties = DependencyService.Get<IDevice>();

            // On devices reporting an SDK below 21, the PDF viewer control is removed from the
            // grid before the view model receives gridView.
            if (deviceProperties.SDK < 21)
            {
                gridView.Children.Remove(pdfViewerControl);
            }

            var viewModel = new OptionPDFViewModel(Navigation, item, option, gridView, keepAliveOnDone, isTileVisible);

            // When no tile is wanted, the tile grid is hidden rather than left empty.
            if(isTileVisible)
                gridItemTile.Children.Add(viewModel.CreateItemTile());
            else
                gridItemTile.IsVisible = isTileVisible;

            BindingContext = viewModel;

            viewModel.OnBack = new OnBackDelegate(() =>
            {
                OnBack?.Invoke();
            });

            viewModel.OnDone = new OnDoneDelegate((obj) =>
            {
                // The view model's argument is ignored, and callers receive the option this page
                // was built for.
                OnDone?.Invoke(option);
            });
        }

        public void ApplySaveFunctionality(bool enabled)
        {
            (BindingContext as BaseOptionViewModel).EnableSaving = enabled;
        }
    }
}
