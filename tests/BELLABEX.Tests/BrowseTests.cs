/*
 * Tests the item browse screen opened by SendingTests.OpenBrowseOrder. Visible snapshots the item
 * numbers in VisibleItems, and each test compares that snapshot after an action. The first test
 * runs a hot button's command and then applies a sort from the popup. The second taps a
 * discontinued item, accepts its substitute, and reads the rows the list control actually built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phone;
using Rg.Plugins.Popup.Services;
using Shared.ViewModels.Items;
using Shared.ViewPopups.Filtering;
using Shared.WebApi.Objects;
using Xamarin.Forms;
using Xunit;
using static BELLABEX.Tests.NewOrderTests;

namespace BELLABEX.Tests
{
    public class BrowseTests
    {
        /// <summary>
        /// ToArray copies the numbers inside RunOnMainThread, so later changes to VisibleItems
        /// cannot alter what the test compares.
        /// </summary>
        static string[] Visible(ItemBrowseViewModel browse) =>
            Platform.RunOnMainThread(() => browse.VisibleItems.Select(c => c.Item.Number).ToArray());

        [Fact]
        public void AHotButtonFiltersTheCatalogueAndTheSortPopupOrdersIt()
        {
            using var session = new AppSession();
            var browse = SendingTests.OpenBrowseOrder(session);
            // The server's default sort: by description.
            Assert.Equal(new[] { "10002", "10003", "10011", "10010", "10007", "10006", "10004", "10005", "10008", "10001", "10009" }, Visible(browse));

            var page = Platform.CurrentPage;
            // The hot buttons come from the items source bound to the stackHotButtons layout,
            // which is what the page shows.
            var buttons = Platform.RunOnMainThread(() => ((IEnumerable<HotButton>)BindableLayout.GetItemsSource(page.FindByName<StackLayout>("stackHotButtons"))).ToList());
            Assert.Equal(new[] { "Dairy", "Bakery", "Beverages" }, buttons.Select(b => b.Text));
            // Running the first button ("Dairy") narrows the eleven items to five, still in
            // description order.
            session.Run(() => buttons[0].Command.Execute(null));
            Assert.Equal(new[] { "10002", "10003", "10004", "10001", "10009" }, Visible(browse));

            // Item number, tapped twice: descending, still within Dairy.
            Tap(session, browse.SortCommand);
            Assert.True(Platform.WaitUntil(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is BrowseSortPopup, TimeSpan.FromSeconds(10)));
            var sorts = Platform.RunOnMainThread(() => (BrowseSortViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext);
            var byNumber = sorts.Sorts.Single(s => s.Sort.Id == "NUM");
            // ItemTapped runs twice on the same sort, which turns it descending. Apply then orders
            // only the Dairy items, from 10009 down to 10001.
            session.Run(() => { sorts.ItemTapped.Execute(byNumber); sorts.ItemTapped.Execute(byNumber); });
            Tap(session, sorts.ApplyCommand);
            Assert.Equal(new[] { "10009", "10004", "10003", "10002", "10001" }, Visible(browse));
        }

        [Fact]
        public void AnAcceptedSubstituteTakesTheTappedRowsPlaceOnScreen()
        {
            using var session = new AppSession();
            var browse = SendingTests.OpenBrowseOrder(session);
            var page = Platform.CurrentPage;
            // 10009 is the discontinued item, and tapping it raises the "Substitute Item"
            // question.
            var discontinued = Platform.RunOnMainThread(() => browse.VisibleItems.Single(c => c.Item.Number == "10009"));
            NewOrderTests.Tap(session, discontinued.ItemTappedCommand, discontinued);
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Count > 0, TimeSpan.FromSeconds(10)));
            Assert.Equal("Substitute Item", Platform.Dialogs[0].Title);
            Platform.Dialogs[0].Press("Yes");
            // Accepting opens the detail screen for the substitute, and Done returns to browse.
            var detail = session.ModelOf<Shared.ViewModels.Ordering.DetailViewModel>(session.WaitFor<Shared.Views.Ordering.Details.DetailView>());
            NewOrderTests.Tap(session, detail.DoneCommand);
            session.WaitFor<Shared.Views.Items.ItemBrowseView>();

            // The rows the list shows, not only the view model's list, carry the substitute.
            var rows = Platform.RunOnMainThread(() => ((Grid)((ScrollView)page.FindByName<Syncfusion.ListView.XForms.SfListView>("lstItems").Children[0]).Content)
                .Children.Select(v => v.BindingContext).OfType<Shared.ViewCellModels.Items.ItemViewCellModel>().Select(c => c.Item.Number).ToArray());
            Assert.DoesNotContain("10009", rows);
            // 10001 appears twice, once as its own row and once in the row that held 10009, so
            // 10001 is the substitute.
            Assert.Equal(2, rows.Count(n => n == "10001"));
        }
    }
}
