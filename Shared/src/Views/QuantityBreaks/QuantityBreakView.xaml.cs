/*
 * Shows an item's quantity breaks as a page with no navigation bar, bound to a view model built
 * from the page's navigation and the item, and lets callers turn saving on or off.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Shared.Controls.Panels;
using Shared.Controls.Pages;
using Shared.Ordering.Elements;
using Shared.ViewModels.Options.Base;
using Shared.ViewModels.Options;
using Shared.Views.Options.Interfaces;

namespace Shared.Views.QuantityBreaks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuantityBreakView : MOBIContentPage, IOptionView
    {
        public Delegates.Delegates.OnDoneDelegate OnDone { get ; set ; }
        public Delegates.Delegates.OnBackDelegate OnBack { get ; set; }
        
        /// <summary>
        /// Returns the view itself, since it already is a ContentPage.
        /// </summary>
        public ContentPage Page
		{
			get
			{
				return this;
			}
		}

        public QuantityBreakView(Item item) : base()
        {
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
            // The view model becomes the binding context that the XAML bindings read.
            var viewModel = new QuantityBreakViewModel(Navigation, item);
            BindingContext = viewModel;
		}

        /// <summary>
        /// Works only while BindingContext still holds a BaseOptionViewModel.
        /// </summary>
        public void ApplySaveFunctionality(bool enabled)
		{
			(BindingContext as BaseOptionViewModel).EnableSaving = enabled;
		}
    }
}
