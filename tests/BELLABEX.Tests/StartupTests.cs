/*
 * Drives a new order of type ORDER through two start-up screens, a category list and then an item
 * list, and checks that dismissing the second keeps it off the next new order. The server's order
 * parameters are seeded before the app is activated, so the start-ups are in place when the order
 * is created.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Phone;
using Shared.ViewModels.Categories;
using Shared.ViewModels.Headers;
using Shared.ViewModels.Items;
using Shared.ViewModels.Ordering;
using Shared.Views.Categories;
using Shared.Views.Headers;
using Shared.Views.Items;
using Shared.Views.Ordering;
using Xunit;
using static BELLABEX.Tests.NewOrderTests;

namespace BELLABEX.Tests
{
    public class StartupTests
    {
        [Fact]
        public void ANewOrdersStartupsShowInTurnBeforeItAndOneDismissedStaysAway()
        {
            using var session = new AppSession();
            // Array order sets the order the screens appear in: lists first, then items. Only the
            // second sets AllowDismissal, which is what the ShowDismissOption assertion checks.
            session.Server.Api.Data["OrderParameters"]["ORDER"] = new JsonObject { ["Startups"] = new JsonArray(
                new JsonObject { ["Label"] = "Dairy lists", ["Action"] = "lists", ["Parameters"] = "{\"Category\":[\"DAIRY\"]}" },
                new JsonObject { ["Label"] = "Bakery", ["Action"] = "items", ["Parameters"] = "{\"Category\":[\"BAKERY\"],\"AllowDismissal\":true}" }) };
            var home = Activate(session);
            StartNewOfType(session, home, "C101", "ORDER");

            // The lists start-up: a list under it opens its items, whose COMPLETE goes on to the next start-up.
            var lists = session.ModelOf<StartupCategoryViewModel>(session.WaitFor<StartupCategoryView>());
            Assert.Equal(new[] { "Milk", "Cheese and butter" }, lists.Categories.Select(c => c.Description));
            Tap(session, lists.CategoryTappedCommand, lists.Categories[0]);
            var milk = session.ModelOf<StartupItemListViewModel>(session.WaitFor<StartupItemListView>());
            Assert.Equal(3, milk.ListItems.Count);
            Tap(session, milk.DoneCommand);
            // The bakery start-up uses the same view type as the milk list, so the wait keys on
            // the page's binding context moving away from the milk model rather than on the page
            // type.
            Assert.True(Platform.WaitUntil(() => Platform.RunOnMainThread(() => Platform.CurrentPage is StartupItemListView p && p.BindingContext != milk), TimeSpan.FromSeconds(30)));
            var bakery = session.ModelOf<StartupItemListViewModel>(Platform.CurrentPage);
            Assert.True(bakery.ShowDismissOption);
            // The dismissal is recorded before Done, which ends the last start-up and opens the
            // order.
            session.Run(() => bakery.DoNotShowCommand.Execute(null));
            Tap(session, bakery.DoneCommand);
            session.WaitFor<OrderView>();
            Assert.True(Platform.PressBack()); // an empty order is dropped
            home = session.ModelOf<HeaderViewModel>(session.WaitFor<HeaderView>());

            // Next time the dismissed one is skipped: Done on the lists opens the order.
            StartNewOfType(session, home, "C101", "ORDER");
            lists = session.ModelOf<StartupCategoryViewModel>(session.WaitFor<StartupCategoryView>());
            Tap(session, lists.DoneCommand);
            session.ModelOf<OrderViewModel>(session.WaitFor<OrderView>());
        }
    }
}
