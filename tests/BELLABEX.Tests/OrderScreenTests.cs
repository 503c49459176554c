using System;
using System.Linq;
using System.Threading;
using Phone;
using Shared.Commands;
using Shared.ViewModels.Activation;
using Shared.ViewModels.Creation;
using Shared.ViewModels.Headers;
using Shared.ViewModels.Ordering;
using Shared.Views.Activation;
using Shared.Views.Creation;
using Shared.Views.Headers;
using Shared.Views.Ordering;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xunit;

namespace BELLABEX.Tests
{
    public class OrderScreenTests
    {
        static void Tap(AppSession session, TapCommand command, object parameter = null)
        {
            Thread.Sleep(1100); // the command ignores a second tap within a second
            session.Run(() => command.Execute(parameter));
        }

        /// <summary>Activates as the user 1001 (REP), then New → North route → Riverside Market → Regular order.</summary>
        internal static OrderViewModel OpenNewOrder(AppSession session, bool instantLookup = true)
        {
            if (instantLookup) // items are otherwise looked up by the background queue
                session.Server.Api.Data["OrderParameters"]["*"]["Parameters"]["queued lookup"] = "false";
            var user = session.ModelOf<ActivationUserViewModel>(session.WaitFor<ActivateUserView>());
            session.Run(() => user.Text = "1001");
            Tap(session, user.AddCommand);
            Assert.True(Platform.WaitUntil(() => user.Users.Count == 1, TimeSpan.FromSeconds(10)));
            Tap(session, user.NextCommand);
            var list = session.ModelOf<ActivationListViewModel>(session.WaitFor<ActivateListView>());
            Tap(session, list.ItemTapped, list.Options.First(o => o.Abbrev == "REP"));
            var message = session.ModelOf<ActivationMessageViewModel>(session.WaitFor<ActivateMessageView>());
            Tap(session, message.NextCommand);

            Tap(session, session.ModelOf<HeaderViewModel>(session.WaitFor<HeaderView>(60)).NewCommand);
            var groups = session.ModelOf<GroupViewModel>(session.WaitFor<GroupSelectView>());
            Tap(session, groups.GroupTappedCommand, groups.Groups.First(g => g.ID == "NORTH"));
            var customerPage = session.WaitFor<CustomerSelectView>();
            var customers = session.ModelOf<CustomerViewModel>(customerPage);
            Thread.Sleep(1100);
            session.Run(() => customerPage.FindByName<SfListView>("lstCustomers").TapItem(customers.Customers.First(c => c.Customer.Number == "C100")));
            var types = session.ModelOf<TypeViewModel>(session.WaitFor<TypeSelectView>());
            Tap(session, types.TypeTappedCommand, types.Items.First(t => t.Item.Abbrev == "ORDER"));
            return session.ModelOf<OrderViewModel>(session.WaitFor<OrderView>(60));
        }

        static void Enter(AppSession session, OrderViewModel order, string code)
        {
            session.Run(() => order.SearchText = code);
            Tap(session, order.SearchCommand);
        }

        static bool Looked(OrderViewModel order, int rows) => Platform.WaitUntil(() => Platform.RunOnMainThread(() =>
            order.Items.Count == rows && order.Items.All(c => c.Item.Details != null)), TimeSpan.FromSeconds(10));

        [Fact]
        public void ATypedNumberOrUPCFindsTheItemOnTheServer()
        {
            using var session = new AppSession();
            var order = OpenNewOrder(session);
            Enter(session, order, "10001");
            Assert.True(Looked(order, 1));
            Enter(session, order, "071123000024");
            Assert.True(Looked(order, 2));
            Assert.Equal("2% milk, 1 gal", order.Items[0].Item.Details.Description);

            // The first item's UPC finds its row again instead of adding one.
            Enter(session, order, "071123000017");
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
            Assert.Equal("No Results", Platform.Dialogs[0].Title);
            Platform.Dialogs[0].Press("Okay");
            Assert.Empty(session.ModelOf<OrderViewModel>(Platform.CurrentPage).Items);
            Assert.DoesNotContain(Platform.RunOnMainThread(() => order.CurrentOrder.All()), i => !i.Deleted);
        }

        [Fact]
        public void AQuantityChangeReachesTheServerInTheBackground()
        {
            using var session = new AppSession();
            session.Server.Api.Data["Parameters"]["sync background"] = "true";
            var order = OpenNewOrder(session, instantLookup: false);
            Enter(session, order, "10001");
            Assert.True(Looked(order, 1));
            var cell = Platform.RunOnMainThread(() => order.Items[0]);
            session.Run(() => cell.PlusCommand.Execute(null));
            Assert.True(Platform.WaitUntil(() => ServerQty(session, "10001") == 2, TimeSpan.FromSeconds(15)),
                "the server has qty " + ServerQty(session, "10001"));
            lock (session.Server.Api) Assert.Equal("C100", session.Server.Api.Orders.Values.Single().Customer);

            // Down to 0 the line stays; one more minus asks, and the deletion reaches the server too.
            session.Run(() => { cell.MinusCommand.Execute(null); cell.MinusCommand.Execute(null); });
            Assert.True(Platform.WaitUntil(() => ServerQty(session, "10001") == 0, TimeSpan.FromSeconds(15)));
            session.Run(() => cell.MinusCommand.Execute(null));
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Any(d => d.Title == "Delete?"), TimeSpan.FromSeconds(5)));
            Platform.Dialogs.First(d => d.Title == "Delete?").Press("Yes");
            Assert.True(Platform.WaitUntil(() => ServerQty(session, "10001") == null, TimeSpan.FromSeconds(15)));
        }

        static double? ServerQty(AppSession session, string number)
        {
            lock (session.Server.Api)
                return session.Server.Api.Orders.Values.SelectMany(o => o.Live).FirstOrDefault(l => l["Number"]?.ToString() == number)?["Qty"]?.GetValue<double>();
        }
    }
}
