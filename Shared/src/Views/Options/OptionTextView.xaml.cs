/*
 * Shows a text option page for an item: builds an OptionTextViewModel, optionally adds its item
 * tile, and relays the view model's back and done callbacks to the page's OnBack and OnDone
 * properties. On appearing, it focuses the entry after a short delay.
 */
using System;
using System.Threading.Tasks;
using Shared.Controls.Pages;
using Shared.Delegates;
using Shared.ViewModels.Options;
using Shared.ViewModels.Options.Base;
using Shared.Views.Items;
using Shared.Views.Options.Interfaces;
using Xamarin.Forms.Xaml;

namespace Shared.Views.Options
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OptionTextView : ELRANEXContentPage, IOptionView
	{
		public Delegates.Delegates.OnDoneDelegate OnDone { get; set; }
		public Delegates.Delegates.OnBackDelegate OnBack { get; set; }

        public Xamarin.Forms.ContentPage Page
        {
            get
            {
                return this;
            }
        }

		public OptionTextView(Shared.Ordering.Elements.Item item, Shared.Ordering.Elements.Auxiliary.Option option, bool keepAliveOnDone, bool isTileVisible)
		{
			InitializeComponent();
			Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

			OptionTextViewModel viewModel = new OptionTextViewModel(Navigation, item, option, keepAliveOnDone, isTileVisible);

            if (isTileVisible)
            {
                gridItemTile.Children.Add(viewModel.CreateItemTile());
            }
            else
            {
                // Only reached when isTileVisible is false, so this hides the tile grid.
                gridItemTile.IsVisible = isTileVisible;
            }

			BindingContext = viewModel;

			viewModel.OnBack = () =>
			{
                OnBack?.Invoke();
			};

			// The view model's argument is ignored, so OnDone handlers always receive the option
			// passed to the constructor.
			viewModel.OnDone = (obj) =>
			{
				this.OnDone?.Invoke(option);
			};
		}

        /// <summary>
        /// Sets saving on the view model assigned as BindingContext in the constructor.
        /// </summary>
        public void ApplySaveFunctionality(bool enabled)
        {
			(BindingContext as BaseOptionViewModel).EnableSaving = enabled;
        }

		protected override void OnAppearing()
		{
			base.OnAppearing();

            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
			{
                // The entry is focused 250 ms after appearing, queued on the main thread.
                await Task.Delay(250);
				entry.Focus();
			});
		}
	}
}
