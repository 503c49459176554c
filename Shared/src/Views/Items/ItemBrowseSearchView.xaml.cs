/*
 * Binds a view model built from the given order to this page, relays its done callback through
 * OnDone, and focuses the search entry when the page appears.
 */
using Shared.ViewCells;
using Shared.Delegates;
using Shared.Ordering.Headers;
using Shared.ViewModels.Items;
using Xamarin.Forms;

namespace Shared.Views.Items
{
	public partial class ItemBrowseSearchView : Controls.Pages.MOBIContentPage
	{
		public Delegates.Delegates.OnDoneDelegate OnDone;
		public ItemBrowseSearchView (Shared.Ordering.Headers.Order order)
		{
			InitializeComponent ();
            NavigationPage.SetHasNavigationBar(this, false);
            ItemBrowseSearchViewModel VM = new ItemBrowseSearchViewModel(Navigation, order);
            // OnDone is read when the callback fires, so it can be set after construction; if it
            // is null, the result is dropped.
            VM.OnDone = new Delegates.Delegates.OnDoneDelegate((obj) =>
            {
                if (OnDone != null)
                {
                    OnDone(obj);
                }
            });
            BindingContext = VM;
		}
        protected override void OnAppearing()
        {
            base.OnAppearing();
            searchEntry.Focus();
        }
	}
}
