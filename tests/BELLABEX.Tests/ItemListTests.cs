/*
 * Covers the item lists reached from an order's slideout menu: category browsing, text search,
 * favourites, an option that asks for text on lookup, and a code shared by several items. Listed
 * reads the item numbers on the main thread and sorts them, so assertions ignore row order. Menu
 * runs a slideout action and waits for the page it leads to. ServerFavorites snapshots the fake
 * server's favourites for customer C100 under the lock on the Api object, as the other tests do
 * when reading server state while background sync runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phone;
using Shared.ViewModels.Categories;
using Shared.ViewModels.Items;
using Shared.ViewModels.Options;
using Shared.ViewModels.Ordering;
using Shared.Views.Categories;
using Shared.Views.Items;
using Shared.Views.Options;
using Shared.Views.Ordering;
using Shared.Views.Ordering.Details;
using Xamarin.Forms;
using Xunit;
using static BELLABEX.Tests.NewOrderTests;
using static BELLABEX.Tests.OrderScreenTests;

namespace BELLABEX.Tests
{
    public class ItemListTests
    {
        static string[] Listed(ItemListViewModel list) =>
            Platform.RunOnMainThread(() => list.ListItems.Select(c => c.Item.Number).OrderBy(n => n).ToArray());

        /// <summary>
        /// Returns the page itself rather than its model, so a caller can keep it and compare it by
        /// reference, as the category test does with the top level.
        /// </summary>
        static T Menu<T>(AppSession session, OrderViewModel order, string action) where T : Page
        {
            session.Run(() => order.SlideoutAction(action));
            return session.WaitFor<T>();
        }

        [Fact]
        public void ACategoryAndATextSearchListWhatTheServerHolds()
        {
            using var session = new AppSession();
            var order = OpenNewOrder(session);

            // Lists → Dairy (a category with subcategories) → Milk: its items.
            var top = Menu<OrderCategoryView>(session, order, "lists");
            var lists = session.ModelOf<OrderCategoryViewModel>(top);
            Tap(session, lists.CategoryTappedCommand, lists.Categories.First(c => c.Category.ID == "DAIRY"));
            // Both category levels use OrderCategoryView, so the wait asks for a page other than
            // top to know the subcategory level has opened.
            Assert.True(Platform.WaitUntil(() => Platform.CurrentPage is OrderCategoryView && Platform.CurrentPage != top, TimeSpan.FromSeconds(10)));
            var dairy = session.ModelOf<OrderCategoryViewModel>(Platform.CurrentPage);
            Assert.Equal(new[] { "CHEESE", "MILK" }, dairy.Categories.Select(c => c.Category.ID).OrderBy(i => i));
            Tap(session, dairy.CategoryTappedCommand, dairy.Categories.First(c => c.Category.ID == "MILK"));
            var milk = session.ModelOf<CategoryItemListViewModel>(session.WaitFor<CategoryItemListView>());
            Assert.Equal(new[] { "10001", "10002", "10009" }, Listed(milk));

            // A substitute accepted for a tapped row stays in its place when the list is filtered by typing.
            var discontinued = Platform.RunOnMainThread(() => milk.ListItems.Single(c => c.Item.Number == "10009"));
            Tap(session, discontinued.ItemTappedCommand, discontinued);
            // Tapping 10009 raises a dialog. Pressing Yes accepts the substitute, which opens its
            // detail page, and Done returns to the milk list.
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Count > 0, TimeSpan.FromSeconds(10)));
            Platform.Dialogs[0].Press("Yes");
            Tap(session, session.ModelOf<DetailViewModel>(session.WaitFor<DetailView>()).DoneCommand);
            var milkPage = session.WaitFor<CategoryItemListView>();
            session.Run(() => milkPage.FindByName<Entry>("searchEntry").Text = "whole");
            // Filtering on "whole" keeps two rows numbered 10001: the original row and the
            // substitute that took 10009's place.
            Assert.Equal(new[] { "10001", "10001" }, Listed(milk));

            // Search from the order screen: the text finds the items that hold it.
            session.Run(() => { while (Platform.CurrentPage is not OrderView) Platform.CurrentPage.Navigation.PopAsync(false); });
            var search = session.ModelOf<SearchItemListViewModel>(Menu<SearchItemListView>(session, order, "search"));
            session.Run(() => search.SearchText = "BUTTER");
            Tap(session, search.SearchCommand);
            // The search fills its list asynchronously, so the test waits for any row before
            // checking which rows are there.
            Assert.True(Platform.WaitUntil(() => Listed(search).Length > 0, TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { "10004" }, Listed(search));
        }

        [Fact]
        public void AFavouriteToggledInDetailIsListedAndReachesTheServer()
        {
            using var session = new AppSession();
            // Background sync is switched on so the favourite toggles are pushed to the fake
            // server, which the test then polls.
            session.Server.Api.Data["Parameters"]["sync background"] = "true";
            var order = OpenNewOrder(session);
            var detail = DetailTests.OpenDetail(session, order, "10003");
            Tap(session, detail.FavoriteCommand);
            Assert.True(Platform.RunOnMainThread(() => detail.IsFavorite));
            Tap(session, detail.DoneCommand);
            session.WaitFor<OrderView>();

            var favorites = session.ModelOf<FavoriteItemListViewModel>(Menu<FavoriteItemListView>(session, order, "favorites"));
            Assert.Equal(new[] { "10003" }, Listed(favorites));
            // The server keeps favourites by customer number, and this test reads those of C100.
            // The wait allows up to 15 seconds for the sync.
            Assert.True(Platform.WaitUntil(() => ServerFavorites(session).SetEquals(new[] { "10003" }), TimeSpan.FromSeconds(15)));

            // Toggled off, it leaves the list, and the server learns of it too.
            session.Run(() => Platform.CurrentPage.Navigation.PopAsync(false));
            session.WaitFor<OrderView>();
            // The order has exactly one line, and tapping it reopens its detail page for the
            // second toggle.
            Tap(session, order.ItemTappedCommand, Platform.RunOnMainThread(() => order.Items.Single()));
            detail = session.ModelOf<DetailViewModel>(session.WaitFor<DetailView>());
            Tap(session, detail.FavoriteCommand);
            Tap(session, detail.DoneCommand);
            session.WaitFor<OrderView>();
            Assert.Empty(Listed(session.ModelOf<FavoriteItemListViewModel>(Menu<FavoriteItemListView>(session, order, "favorites"))));
            Assert.True(Platform.WaitUntil(() => ServerFavorites(session).Count == 0, TimeSpan.FromSeconds(15)));
        }

        [Fact]
        public void AnOptionThatNeedsAnAnswerPopsUpOnLookupAndKeepsTheAnswer()
        {
            using var session = new AppSession();
            var order = OpenNewOrder(session);
            Enter(session, order, "10010");
            // Looking up 10010 opens the text option page before the order screen returns.
            var option = session.ModelOf<OptionTextViewModel>(session.WaitFor<OptionTextView>());
            session.Run(() => option.OptionText = "thin");
            Tap(session, option.OkayCommand);
            session.WaitFor<OrderView>();
            var line = Platform.RunOnMainThread(() => order.Items.Single().Item);
            // The typed answer is kept in the line's Details as its only option.
            Assert.Equal("thin", Platform.RunOnMainThread(() => line.Details.OptionList.Single().Value));
        }

        [Fact]
        public void ACodeOfSeveralItemsOffersThemAndThePickBecomesTheLine()
        {
            using var session = new AppSession();
            // With "mult popup" on, a code shared by several items opens a picker listing them.
            session.Server.Api.Data["OrderParameters"]["*"]["Parameters"]["mult popup"] = "true";
            var order = OpenNewOrder(session);
            Enter(session, order, "071123000200");
            var pick = session.ModelOf<MultipleItemListViewModel>(session.WaitFor<MultipleItemListView>());
            Assert.Equal(new[] { "10010", "10011" }, Listed(pick));
            // PlusCommand is executed directly on the main thread rather than through Tap, raising
            // 10011's quantity to one.
            session.Run(() => pick.ListItems.Single(c => c.Item.Number == "10011").PlusCommand.Execute(null));
            Tap(session, pick.DoneCommand);
            session.WaitFor<OrderView>();
            Assert.True(Platform.WaitUntil(() => Platform.RunOnMainThread(() =>
                order.Items.Count == 1 && order.Items[0].Item.Number == "10011" && order.Items[0].Item.Qty == 1), TimeSpan.FromSeconds(10)));
            // The Deleted filter leaves only live lines, and 10011 must be the only one.
            Assert.Equal(new[] { "10011" }, Platform.RunOnMainThread(() => order.CurrentOrder.All().Where(i => !i.Deleted).Select(i => i.Number)));
        }

        static HashSet<string> ServerFavorites(AppSession session)
        {
            // GetValueOrDefault gives null for a customer with no favourites yet, which becomes an
            // empty set. The result is always a new HashSet, so later server changes do not alter
            // a snapshot already taken.
            lock (session.Server.Api) return new(session.Server.Api.Favorites.GetValueOrDefault("C100") ?? new());
        }
    }
}
