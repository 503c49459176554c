/*
 * Seeds the fake server with two finished orders built from one header, turns on the history
 * slideout, activates as user 1001 and checks that the history list shows only the order whose
 * UserId is that user's. Tapping that order then opens a read-only list of its lines.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Phone;
using Shared.ViewModels.Categories;
using Shared.ViewModels.Items;
using Shared.Views.Categories;
using Shared.Views.Items;
using Xunit;
using static BELLABEX.Tests.NewOrderTests;

namespace BELLABEX.Tests
{
    public class HistoryTests
    {
        [Fact]
        public void ViewHistoryListsTheUsersFinishedOrdersAndTheItemsOfOne()
        {
            using var session = new AppSession();
            var api = session.Server.Api;
            api.Data["Parameters"]["enable slideout history"] = "true";
            var header = new JsonObject { ["Key"] = "K1", ["Created"] = "2026-12-01T09:00:00", ["Customers"] = new JsonArray(new JsonObject { ["Number"] = "C100" }) };
            // K1 belongs to user 1001, the user Activate signs in as. K2 gets its own deep copy of
            // the header, so the two Sent records share no JsonObject, and its UserId of 1002
            // makes it the order that must stay unlisted.
            api.Orders["K1"] = new global::Server.Api.Sent { Header = header, UserId = "1001", Confirmation = "9110-000042" };
            api.Orders["K1"].Lines["1"] = new JsonObject { ["ID"] = "1", ["Number"] = "10003", ["Qty"] = 4 };
            api.Orders["K2"] = new global::Server.Api.Sent { Header = (JsonObject)header.DeepClone(), UserId = "1002", Confirmation = "9110-000043" };

            var home = Activate(session);
            Assert.Contains(Platform.RunOnMainThread(() => home.HamburgerMenuItems), m => m.Text == "VIEW HISTORY");
            session.Run(() => home.SlideoutAction("view history"));
            var history = session.ModelOf<ReadOnlyCategoryViewModel>(session.WaitFor<ReadOnlyCategoryView>());
            var order = Assert.Single(history.Categories); // another user's order is not listed
            // The description joins the confirmation number after a '#', the customer's name and
            // the date part of Created.
            Assert.Equal("#9110-000042 Riverside Market 2026-12-01", order.Description);

            Tap(session, history.CategoryTappedCommand, order);
            var items = session.ModelOf<CategoryItemListViewModel>(session.WaitFor<ReadOnlyCategoryItemListView>());
            // The list shows K1's single line, item 10003.
            Assert.Equal("10003", Assert.Single(items.ListItems).Item.Number);
        }
    }
}
