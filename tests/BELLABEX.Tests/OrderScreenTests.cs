/*
 * Tests of the order screen against the session's server. OpenNewOrder activates the app and walks
 * to a new order. Enter types a code and presses search. Looked waits until the rows have their
 * details. ServerQty reads back what the server holds, so background syncing of quantity changes
 * and deletions can be checked from the server's side.
 */
using System;
using System.Linq;
using Phone;
using Shared.ViewModels.Ordering;
using Shared.Views.Ordering;
using Xunit;
using static BELLABEX.Tests.NewOrderTests;

namespace BELLABEX.Tests
{
    public class OrderScreenTests
    {
        /// <summary>Activates as the user 1001 (REP), then New → North route → Riverside Market → the order type (Regular order).</summary>
        internal static OrderViewModel OpenNewOrder(AppSession session, bool instantLookup = true, string type = "ORDER")
        {
            if (instantLookup) // items are otherwise looked up by the background queue
                session.Server.Api.Data["OrderParameters"]["*"]["Parameters"]["queued lookup"] = "false";
            // StartNewOfType comes from NewOrderTests and picks customer C100 and the given order
            // type.
            StartNewOfType(session, Activate(session), "C100", type);
            return session.ModelOf<OrderViewModel>(session.WaitFor<OrderView>(60));
        }

        internal static void Enter(AppSession session, OrderViewModel order, string code)
        {
            // The text is set on the UI thread before the search command is tapped, as a typed
            // entry would be.
            session.Run(() => order.SearchText = code);
            Tap(session, order.SearchCommand);
        }

        /// <summary>
        /// True only when the row count equals rows and every row has been looked up. The check
        /// runs on the main thread and gives up after 10 seconds.
        /// </summary>
        internal static bool Looked(OrderViewModel order, int rows) => Platform.WaitUntil(() => Platform.RunOnMainThread(() =>
            order.Items.Count == rows && order.Items.All(c => c.Item.Details != null)), TimeSpan.FromSeconds(10));

        [Fact]
        public void ATypedNumberOrUPCFindsTheItemOnTheServer()
        {
            using var session = new AppSession();
            var order = OpenNewOrder(session);
            Enter(session, order, "10001");
            Assert.True(Looked(order, 1));
            Enter(session, order, "071123000024");
            // The UPC belongs to a different item, so a second row is added. The assertion below
            // shows that this newest row sits at index 0.
            Assert.True(Looked(order, 2));
            Assert.Equal("2% milk, 1 gal", order.Items[0].Item.Details.Description);

            // The first item's UPC finds its row again instead of adding one.
            Enter(session, order, "071123000017");
            // Scanning the first item's UPC raises its quantity from 1 to 2, and that row moves
            // back to index 0.
            Assert.True(Platform.WaitUntil(() => order.Items[0].Item.Qty == 2, TimeSpan.FromSeconds(5)));
            Assert.Equal("10001", order.Items[0].Item.Details.Number);
            Assert.Equal(2, order.Items.Count);
        }

        [Fact]
        public void AnUnknownCodeSaysNoResultsAndLeavesNoLine()
        {
            using var session = new AppSession();
            var order = OpenNewOrder(session);
            Enter(session, order, "99999");
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Count > 0, TimeSpan.FromSeconds(10)));
            // An unknown code opens a single dialog titled "No Results".
            Assert.Equal("No Results", Platform.Dialogs[0].Title);
            Platform.Dialogs[0].Press("Okay");
            Assert.Empty(session.ModelOf<OrderViewModel>(Platform.CurrentPage).Items);
            // Reads the stored order on the main thread; any line it holds must be marked deleted.
            Assert.DoesNotContain(Platform.RunOnMainThread(() => order.CurrentOrder.All()), i => !i.Deleted);

            // An entry of nothing but a control character searches for nothing and turns the reader back on.
            Enter(session, order, "\t");
            Assert.True(Platform.WaitUntil(() => PhoneScanner.Enabled, TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public void AQuantityChangeReachesTheServerInTheBackground()
        {
            using var session = new AppSession();
            session.Server.Api.Data["Parameters"]["sync background"] = "true";
            // Without instantLookup, queued lookup keeps the server's setting, so the lookup goes
            // through the background queue; Looked still waits for its details.
            var order = OpenNewOrder(session, instantLookup: false);
            Enter(session, order, "10001");
            Assert.True(Looked(order, 1));
            // The cell is captured once so that every plus and minus below acts on the same row.
            var cell = Platform.RunOnMainThread(() => order.Items[0]);
            session.Run(() => cell.PlusCommand.Execute(null));
            // One plus takes the quantity from 1 to 2. The failure message shows what the server
            // had at the end of the wait.
            Assert.True(Platform.WaitUntil(() => ServerQty(session, "10001") == 2, TimeSpan.FromSeconds(15)),
                "the server has qty " + ServerQty(session, "10001"));
            lock (session.Server.Api) Assert.Equal("C100", session.Server.Api.Orders.Values.Single().Customer);

            // Down to 0 the line stays; one more minus asks, and the deletion reaches the server too.
            session.Run(() => { cell.MinusCommand.Execute(null); cell.MinusCommand.Execute(null); });
            // Two minuses take the quantity from 2 to 0, and the server sees 0 while the line
            // still exists.
            Assert.True(Platform.WaitUntil(() => ServerQty(session, "10001") == 0, TimeSpan.FromSeconds(15)));
            session.Run(() => cell.MinusCommand.Execute(null));
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Any(d => d.Title == "Delete?"), TimeSpan.FromSeconds(5)));
            Platform.Dialogs.First(d => d.Title == "Delete?").Press("Yes");
            // Null means no live line for the item is left on any server order.
            Assert.True(Platform.WaitUntil(() => ServerQty(session, "10001") == null, TimeSpan.FromSeconds(15)));
        }

        /// <summary>
        /// Returns the quantity of the first live line with this number across all server orders.
        /// Returns null when there is no such line or it has no Qty.
        /// </summary>
        static double? ServerQty(AppSession session, string number)
        {
            lock (session.Server.Api)
                return session.Server.Api.Orders.Values.SelectMany(o => o.Live).FirstOrDefault(l => l["Number"]?.ToString() == number)?["Qty"]?.GetValue<double>();
        }
    }
}
