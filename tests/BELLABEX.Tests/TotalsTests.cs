/*
 * Checks that the items entered on a new order add up to the same totals in three places: the
 * totals screen, the reopened order's totals row and the order's row on the home list. The Enter
 * helper is internal and static, so other test classes can add items to an order by search code.
 */
using System;
using System.Linq;
using System.Threading;
using Phone;
using Shared.ViewCellModels.Headers;
using Shared.ViewCellModels.Totals;
using Shared.ViewModels.Headers;
using Shared.ViewModels.Ordering;
using Shared.ViewModels.Totals;
using Shared.Views.Headers;
using Shared.Views.Ordering;
using Shared.Views.Totals;
using Xunit;

namespace BELLABEX.Tests
{
    public class TotalsTests
    {
        /// <summary>
        /// Each code is one search. Searching a code that is already on the order raises its
        /// quantity rather than adding a line. For "10001", "10001", "10002" the wait expects 2
        /// lines with a quantity of 3, and every line must have its Details loaded.
        /// </summary>
        internal static void Enter(AppSession session, OrderViewModel order, params string[] codes)
        {
            foreach (var code in codes)
            {
                Thread.Sleep(1100); // the command ignores a second tap within a second
                session.Run(() => { order.SearchText = code; order.SearchCommand.Execute(null); });
            }
            Assert.True(Platform.WaitUntil(() => Platform.RunOnMainThread(() => order.Items.Count == codes.Distinct().Count()
                && order.Items.Sum(c => c.Item.Qty) == codes.Length && order.Items.All(c => c.Item.Details != null)), TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void TheTotalsOnTheOrderTheTotalsScreenAndTheHomeListAddUpTheItems()
        {
            using var session = new AppSession();
            var order = OrderScreenTests.OpenNewOrder(session);
            Enter(session, order, "10001", "10001", "10002"); // 2 x 3.10 + 3.05
            session.Run(() => order.SlideoutAction("totals"));
            var totals = session.ModelOf<OrderTotalViewModel>(session.WaitFor<OrderTotalView>());
            // Items counts the distinct lines and Quantity sums them. Cost is 2 × 3.10 + 3.05 =
            // 9.25.
            Assert.Equal(new[] { "Items 2", "Quantity 3", "Cost $9.25" },
                Platform.RunOnMainThread(() => totals.Totals.OfType<TotalEntryViewCellModel>().Select(t => t.Text + " " + t.Value).ToArray()));

            // Reopened, the order screen's totals row holds the same; back home, so does the order's row.
            Assert.True(Platform.PressBack());
            session.WaitFor<OrderView>();
            Assert.True(Platform.PressBack());
            var home = session.ModelOf<HeaderViewModel>(session.WaitFor<HeaderView>());
            // Waits past one second before the next command, as Enter does between searches.
            Thread.Sleep(1100);
            session.Run(() => home.HeaderTappedCommand.Execute(home.Headers.Single()));
            var reopened = session.ModelOf<OrderViewModel>(session.WaitFor<OrderView>());
            // The row's values are items, quantity, cost, then an empty fourth slot.
            string[] expected = { "2", "3", "$9.25", "" };
            Assert.Equal(expected, Platform.RunOnMainThread(() => reopened.TotalModel.Values.ToArray()));
            Assert.True(Platform.PressBack());
            // The home row is cast to OrderViewCellModel to reach its TotalModel, which must match
            // the reopened order's values.
            var row = (OrderViewCellModel)Platform.RunOnMainThread(() => session.ModelOf<HeaderViewModel>(session.WaitFor<HeaderView>()).Headers.Single());
            Assert.Equal(expected, Platform.RunOnMainThread(() => row.TotalModel.Values.ToArray()));
        }
    }
}
