/*
 * Shows a check-box option for an item as a page without a navigation bar, builds its view model,
 * and relays that view model's back and done callbacks to whatever handlers the caller set on this
 * page. Saving can be switched later through the view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Shared.Views.Options.Interfaces;
using Shared.ViewModels.Options;
using static Shared.Delegates.Delegates;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Controls.Buttons;
using Shared.ViewModels.Options.Base;
using Shared.Controls.Pages;

namespace Shared.Views.Options
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OptionCheckBoxView : MOBIContentPage, IOptionView
    {
        public OnDoneDelegate OnDone { get; set; }
        public OnBackDelegate OnBack { get; set; }

        public ContentPage Page { get { return this; } }

        public OptionCheckBoxView(Item item, Option option, bool keepAliveOnDone, bool isTileVisible)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            var viewModel = new OptionCheckBoxViewModel(Navigation, item, option, keepAliveOnDone, isTileVisible);

            // The item tile is added only when visible; otherwise its grid is hidden.
            if (isTileVisible) gridItemTile.Children.Add(viewModel.CreateItemTile());
            else gridItemTile.IsVisible = isTileVisible;

            BindingContext = viewModel;

            viewModel.OnBack = () => OnBack?.Invoke();
            // The view model's argument is discarded; handlers always receive the constructor's
            // option.
            viewModel.OnDone = (_) => OnDone?.Invoke(option);
        }

        /// <summary>
        /// Relies on BindingContext still being the view model set in the constructor.
        /// </summary>
        public void ApplySaveFunctionality(bool enabled)
        {
            (BindingContext as BaseOptionViewModel).EnableSaving = enabled;
        }
    }
}
