/*
 * Walks the user through an item's option popups one page at a time, then an optional detail page,
 * then returns to the page that was showing when the handler was built. The constructor picks the
 * options that still need input, makes the first one current and records the calling page. Show
 * pushes the page for the current option, and the page's done callback moves to the next option
 * and calls Show again. Once the options run out, Show pushes the detail page once if the item
 * asks for it. It then notifies the item and pops back to the calling page. The fields option and
 * popUpDisplayed carry this progress between calls.
 */
using System.Collections.Generic;
using System.Linq;
using Shared.Delegates;
using static Shared.Delegates.Delegates;
using Shared.Helpers.Navigation;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Factories;
using Shared.Ordering.Headers;
using Shared.Views.Options;
using Shared.Views.Options.Interfaces;
using Shared.Views.Ordering.Details;
using Xamarin.Forms;
using Page = Xamarin.Forms.Page;

namespace Shared.Ordering.Elements.Handlers.Options
{
    public class OptionPopupHandler
    {
        private Item item;
        private Order order;
        private INavigation navigation;
        /// <summary>
        /// The option on screen now; null once every option is done, which moves Show on to the
        /// detail step.
        /// </summary>
        private Option option;
        /// <summary>
        /// Fixed at construction, in OptionList order; onOptionViewDone finds its place by index in
        /// this list.
        /// </summary>
        private List<Option> optionsToShow = new List<Option>();
        /// <summary>
        /// The top page when the handler was made; the final step pops back to it.
        /// </summary>
        private Page callingPage;
        /// <summary>
        /// Set once the detail page finishes, so Show neither pushes it again nor does the extra
        /// pop at the end.
        /// </summary>
        private bool popUpDisplayed;
        private bool popUpDetail;

        /// <summary>
        /// True if any option needs a popup or the item asks for a detail popup, even when no
        /// option does.
        /// </summary>
        public bool HasPopups
        {
            get
            {
                if (optionsToShow.Count > 0) { return true; }
                if (popUpDetail) { return true; }
                return false;
            }
        }

        public OptionPopupHandler(INavigation navigation, Order order, Item item)
        {
            this.navigation = navigation;
            this.order = order;
            this.item = item;

            this.popUpDetail = item.Details.PopUpDetail;

            optionsToShow = (from x in item.Details.OptionList where hasPopup(x) select x).ToList();
            if (optionsToShow.Count > 0) { this.option = optionsToShow[0]; }

            // Last throws on an empty stack, so build the handler while a page is on screen.
            this.callingPage = navigation.NavigationStack.Last();
        }

        private bool hasPopup(Option option)
        {
            // Listqty with a single item handled in PopulateOptions
            if (option.Type.ToLower() == "listqty" && option.OptionItems.Count <= 1)
            {
                // A list-quantity option with at most one entry that increments itself needs no
                // popup; the type check ignores case.
                if (option.OptionParameter.AutoIncIfSingle)
                {
                    return false;
                }
            }

            // Options that already have a value are skipped, even if they are marked as popups.
            if (option.Popup && string.IsNullOrEmpty(option.Value)) { return true; }
            return false;
        }
        /// <summary>
        /// This is async void, so callers can't await the sequence. Each done callback calls it
        /// again until it reaches the final step.
        /// </summary>
        public async void Show()
        {
            if (this.option != null)
            {
                OptionViewFactory factory = new OptionViewFactory();
                IOptionView optionView = factory.Create(this.item, this.option, true, true);

                if (optionView != null)
                {
                    optionView.OnBack = new OnBackDelegate(onViewBack);
                    optionView.OnDone = new OnDoneDelegate(onOptionViewDone);

                    await navigation.PushAsync((Page)optionView.Page, animated: false);
                }
                else
                {
                    // If the factory has no view for this option, it is treated as done and the
                    // sequence moves on.
                    onOptionViewDone(this.option);
                }
            }
            else
            {
                if (this.popUpDetail && !this.popUpDisplayed)
                {
                    DetailView detailView = new DetailView(this.order, this.item, true);
                    detailView.OnDone = new OnDoneDelegate(onDetailViewDone);

                    await this.navigation.PushAsync(detailView, animated: false);
                }
                else
                {
                    this.item.ReportPropertyUpdated(null);

                    NavigationHelper helper = new NavigationHelper(this.navigation);
                    await helper.PopToPage(this.callingPage);

                    if (!popUpDisplayed)
                    {
                        await navigation.PopAsync(animated: false); // Close the Layout
                    }
                }
            }
        }
        private void onViewBack()
        {
        }

        private void onOptionViewDone(object obj = null)
        {
            if (obj != null)
            {
                // Example with three options: finishing index 1 gives 1 < 2, so index 2 comes
                // next; finishing index 2 fails the test and clears the option.
                int iPos = optionsToShow.IndexOf(obj as Option);
                if (iPos < optionsToShow.Count - 1)
                {
                    this.option = optionsToShow[iPos + 1];
                }
                else
                {
                    this.option = null;
                }
            }
            else
            {
                this.option = null;
            }
            this.Show();
        }

        private void onDetailViewDone(object obj = null)
        {
            // Must be set before calling Show, or Show would push the detail page again.
            this.popUpDisplayed = true;
            this.Show();
        }
    }
}
