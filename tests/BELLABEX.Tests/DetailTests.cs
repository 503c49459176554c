/*
 * Tests the item detail screen reached from an order. OpenDetail enters a code, waits for the
 * lookup rows and taps the matching row, returning the detail view model. Keys types digits by
 * running the quantity keypad command once per character. The tests check that a keyed quantity
 * reaches the order and its totals, and that a PAR order derives its quantity as PAR minus on
 * hand, both when keyed on the detail tile and when an item is rescanned.
 */
using System;
using System.Linq;
using Phone;
using Shared.ViewCellModels.Items;
using Shared.ViewModels.Ordering;
using Shared.Views.Ordering;
using Shared.Views.Ordering.Details;
using Xunit;
using static BELLABEX.Tests.NewOrderTests;
using static BELLABEX.Tests.OrderScreenTests;

namespace BELLABEX.Tests
{
    public class DetailTests
    {
        /// <summary>Enters a code, waits for its row and taps it: the detail screen's view model.</summary>
        internal static DetailViewModel OpenDetail(AppSession session, OrderViewModel order, string code, int rows = 1)
        {
            Enter(session, order, code);
            Assert.True(Looked(order, rows));
            Tap(session, order.ItemTappedCommand, Platform.RunOnMainThread(() => order.Items.First(c => c.Item.Number == code)));
            return session.ModelOf<DetailViewModel>(session.WaitFor<DetailView>());
        }

        static void Keys(AppSession session, DetailViewModel detail, string keys) =>
            session.Run(() => { foreach (var key in keys) detail.QuantityKeyPressedCommand.Execute(key.ToString()); });

        [Fact]
        public void AQuantityKeyedInDetailReachesTheOrderAndItsTotals()
        {
            using var session = new AppSession();
            var order = OpenNewOrder(session);
            var detail = OpenDetail(session, order, "10001");
            // Keys are sent only once the keypad is visible.
            Assert.True(Platform.WaitUntil(() => Platform.RunOnMainThread(() => detail.QuantityKeypadVisible), TimeSpan.FromSeconds(5)));
            Keys(session, detail, "12");
            Tap(session, detail.DoneCommand);
            session.WaitFor<OrderView>();

            // Deleted lines are filtered out of All(), and exactly one live line must remain.
            Assert.Equal(12, Platform.RunOnMainThread(() => order.CurrentOrder.All().Single(i => !i.Deleted).Qty));
            var values = Platform.RunOnMainThread(() => order.TotalModel.Values.ToList());
            Assert.Contains("12", values);
            Assert.Contains("$37.20", values);
        }

        [Fact]
        public void AParOrderComputesTheQuantityFromParAndOnHand()
        {
            using var session = new AppSession();
            var order = OpenNewOrder(session, type: "PAR");
            Assert.IsType<ParOrderViewModel>(order);
            Enter(session, order, "10001");
            Assert.True(Looked(order, 1));
            // The row's PAR + before on hand is counted: the uncounted on hand counts as 0.
            var row = (ParItemViewCellModel)Platform.RunOnMainThread(() => order.Items.Single());
            // PAR goes to 1 while on hand is still 0, so Qty is 1 − 0 = 1.
            session.Run(() => row.PARIncrement.Execute(null));
            Assert.Equal(1, row.Item.Qty);
            Tap(session, order.ItemTappedCommand, row);
            var detail = session.ModelOf<DetailViewModel>(session.WaitFor<DetailView>());
            Assert.IsType<ParOrderDetailViewModel>(detail);
            var tile = (ParItemViewDetailModel)detail.ItemModel;
            // After the PAR increment, keying "10" sets PAR so that Qty = 10 − 0 = 10. After the
            // QOH increment, keying "4" sets on hand, giving 10 − 4 = 6.
            session.Run(() => tile.PARIncrement.Execute(null));
            Keys(session, detail, "10");
            Assert.Equal(10, detail.ItemModel.Item.Qty);
            session.Run(() => tile.QOHIncrement.Execute(null));
            Keys(session, detail, "4");
            Assert.Equal(6, detail.ItemModel.Item.Qty);
            Tap(session, detail.DoneCommand);
            session.WaitFor<OrderView>();

            // Scanning the item again counts one more on hand, and the quantity follows.
            Enter(session, order, "10001");
            // The rescan raises on hand from 4 to 5, and Qty follows as 10 − 5 = 5.
            Assert.True(Platform.WaitUntil(() => Platform.RunOnMainThread(() => order.Items.Single().Item.Qty == 5), TimeSpan.FromSeconds(5)));
            Assert.Equal(5, Platform.RunOnMainThread(() => order.Items.Single().Item.QtyOnHand));

            // A second item never counted: its first rescan counts one on hand.
            Enter(session, order, "10005");
            Assert.True(Looked(order, 2));
            var bread = (ParItemViewCellModel)Platform.RunOnMainThread(() => order.Items.Single(i => i.Item.Number == "10005"));
            // Two increments set bread's PAR to 2. The rescan then counts on hand 1, so Qty
            // becomes 2 − 1 = 1.
            session.Run(() => { bread.PARIncrement.Execute(null); bread.PARIncrement.Execute(null); });
            Enter(session, order, "10005");
            Assert.True(Platform.WaitUntil(() => Platform.RunOnMainThread(() => bread.Item.QtyOnHand == 1), TimeSpan.FromSeconds(5)));
            Assert.Equal(1, bread.Item.Qty);
        }
    }
}
