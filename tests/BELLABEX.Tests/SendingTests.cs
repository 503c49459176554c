/*
 * Tests of submitting orders to the server: from the browse order's single send screen, and from
 * home through the select and multi-send screens. ServerConfirmation reads the confirmation stored
 * on the server's one order. These tests check the confirmation that comes back, the warning for a
 * quantity limit, the alert for an item the server does not sell, and blocking by a required
 * instruction.
 */
using System;
using System.Linq;
using System.Threading;
using Phone;
using Shared.ViewModels.Creation;
using Shared.ViewModels.Headers;
using Shared.ViewModels.Items;
using Shared.ViewModels.Sending;
using Shared.Views.Creation;
using Shared.Views.Headers;
using Shared.Views.Items;
using Shared.Views.Sending;
using Xamarin.Forms;
using Xunit;
using static BELLABEX.Tests.NewOrderTests;

namespace BELLABEX.Tests
{
    public class SendingTests
    {
        /// <summary>
        /// Waits 30 seconds by default.
        /// </summary>
        static bool Until(Func<bool> condition, int seconds = 30) => Platform.WaitUntil(condition, TimeSpan.FromSeconds(seconds));

        /// <summary>
        /// Single fails unless the server holds exactly one order. The confirmation is null until
        /// the server accepts a submission.
        /// </summary>
        static string ServerConfirmation(AppSession session) { lock (session.Server.Api) return session.Server.Api.Orders.Values.Single().Confirmation; }

        /// <summary>A new Browse order (the entry type whose screen sends one order on SendSingleView) for C100 with one 10002.</summary>
        internal static ItemBrowseViewModel OpenBrowseOrder(AppSession session)
        {
            StartNewInGroup(session, Activate(session), "NORTH");
            TapCustomer(session, session.WaitFor<CustomerSelectView>(), "C100");
            var types = session.ModelOf<TypeViewModel>(session.WaitFor<TypeSelectView>());
            Tap(session, types.TypeTappedCommand, types.Items.First(t => t.Abbrev == "BROWSE"));
            var browse = session.ModelOf<ItemBrowseViewModel>(session.WaitFor<ItemBrowseView>(60));
            var cell = Platform.RunOnMainThread(() => browse.VisibleItems.First(c => c.Item.Number == "10002"));
            session.Run(() => cell.PlusCommand.Execute(null));
            // The plus takes effect straight away, so the quantity is checked without waiting.
            Assert.Equal(1, cell.Item.Qty);
            return browse;
        }

        [Fact]
        public void AnOrderSubmittedGetsTheServersConfirmationNumberAndShowsAsSent()
        {
            using var session = new AppSession();
            var browse = OpenBrowseOrder(session);
            session.Run(() => browse.SlideoutAction("send"));
            var send = session.ModelOf<SendSingleViewModel>(session.WaitFor<SendSingleView>());
            Assert.True(Until(() => send.IsReadyToSend, 5));
            Tap(session, send.SubmitCommand);
            Assert.True(Until(() => send.StatusText.Contains("successfully"), 60), send.StatusText);
            string confirmation = ServerConfirmation(session);
            // The confirmation starts with "9110-", and the send screen's status text ends with
            // it.
            Assert.StartsWith("9110-", confirmation);
            Assert.EndsWith(confirmation, send.StatusText);

            Tap(session, send.BackCommand);
            var row = Assert.Single(session.ModelOf<HeaderViewModel>(session.WaitFor<HeaderView>()).Headers);
            Assert.True(row.Header.Sent);
            // On the home screen, the row's status ends with the confirmation in the form
            // "CONFIRM:…)".
            Assert.EndsWith("CONFIRM:" + confirmation + ")", ((Shared.ViewCellModels.Headers.OrderViewCellModel)row).StatusText);
        }

        [Fact]
        public void AQuantityOverTheServersLimitStopsTheSubmitWithAWarningUntilSentAnyway()
        {
            using var session = new AppSession();
            var browse = OpenBrowseOrder(session);
            var cell = Platform.RunOnMainThread(() => browse.VisibleItems.First(c => c.Item.Number == "10002"));
            session.Run(() => cell.PlusCommand.Execute(null));
            Assert.Equal(2, cell.Item.Qty);
            // The server's limit is lowered after the app has looked the item up, so the quantity
            // of 2 only trips it at submit time.
            session.Server.Api.Data["Items"][1]["MaximumQty"] = 1; // lowered since the app looked the item up
            session.Run(() => browse.SlideoutAction("send"));
            var send = session.ModelOf<SendSingleViewModel>(session.WaitFor<SendSingleView>());
            Assert.True(Until(() => send.IsReadyToSend, 5));
            Tap(session, send.SubmitCommand);
            Assert.True(Until(() => Platform.Dialogs.Count > 0, 60));
            Assert.Equal("You might be interested to know...", Platform.Dialogs[0].Title);
            Assert.Contains("over the limit of 1", Platform.Dialogs[0].Message);
            // While the warning is showing, the server has not given any confirmation.
            Assert.Null(ServerConfirmation(session));

            Platform.Dialogs[0].Press("Send anyway");
            Assert.True(Until(() => send.StatusText.Contains("successfully"), 60), send.StatusText);
            Assert.EndsWith(ServerConfirmation(session), send.StatusText);
        }

        [Fact]
        public void AnOrderWithAnItemTheServerDoesNotCarryIsNotFinishedAndShowsTheAlert()
        {
            using var session = new AppSession();
            // Marking this instruction as not required means a missing instruction does not stop
            // the order from being chosen; the last test shows the blocking.
            session.Server.Api.Data["OrderParameters"]["*"]["Instructions"][1]["Required"] = false;
            var order = OrderScreenTests.OpenNewOrder(session);
            session.Run(() => order.SearchText = "10001");
            Tap(session, order.SearchCommand);
            Assert.True(Until(() => order.Items.Count == 1 && order.Items[0].Item.Details != null, 10));
            var items = session.Server.Api.Data["Items"].AsArray();
            // The item is removed on the server after the app has looked it up. The change is made
            // under the server's lock.
            lock (session.Server.Api) items.Remove(items.First(i => i["Number"].ToString() == "10001"));

            Tap(session, order.DoneCommand);
            var select = session.ModelOf<SelectViewModel>(session.WaitFor<SelectView>());
            Tap(session, select.SendCommand);
            var sendingPage = session.WaitFor<SendMultipleView>();
            var sending = session.ModelOf<SendMultipleViewModel>(sendingPage);
            var cell = (Shared.ViewCellModels.Headers.SendOrderViewCellModel)Platform.RunOnMainThread(() => sending.Headers.Single());
            Assert.Contains("$3.10", FirstRowTotals(sendingPage, "lstHeaders"));
            // The send ends in "ATTENTION NEEDED" instead of a confirmation; tapping the row shows
            // why.
            Assert.True(Until(() => cell.StatusText == "ATTENTION NEEDED", 60), cell.StatusText);
            Tap(session, sending.HeaderTappedCommand, cell);
            Assert.True(Until(() => Platform.Dialogs.Count > 0, 10));
            Assert.Equal("Error", Platform.Dialogs[0].Title);
            Assert.Contains("10001 is not sold", Platform.Dialogs[0].Message);
            Platform.Dialogs[0].Press("Fix it");
            Assert.Null(ServerConfirmation(session));
            // The order has no confirmation and is not marked sent.
            Assert.False(cell.Header.Sent);
        }

        [Fact]
        public void ARequiredInstructionLeftEmptyBlocksTheSendFromHomeUntilItIsFilledIn()
        {
            using var session = new AppSession();
            var order = OrderScreenTests.OpenNewOrder(session);
            session.Run(() => order.SearchText = "10001");
            Tap(session, order.SearchCommand);
            Assert.True(Until(() => order.Items.Count == 1 && order.Items[0].Item.Details != null, 10));
            Assert.True(Platform.PressBack());
            var home = session.ModelOf<HeaderViewModel>(session.WaitFor<HeaderView>());
            var row = (Shared.ViewCellModels.Headers.OrderViewCellModel)Platform.RunOnMainThread(() => home.Headers.Single());
            Assert.Equal("MISSING INSTRUCTION REQUIREMENTS", row.StatusText);

            // The order cannot be chosen while the delivery day is empty.
            Tap(session, home.SendCommand);
            var select = session.ModelOf<SelectViewModel>(session.WaitFor<SelectView>());
            var choice = Platform.RunOnMainThread(() => select.Headers.Single());
            Tap(session, select.HeaderTappedCommand, choice);
            // Tapping the order does not select it, and Send stays disabled.
            Assert.False(choice.Selected);
            Assert.False(Platform.RunOnMainThread(() => select.SendCommand.CanExecute(null)));
            Tap(session, select.BackCommand);

            // Filled in on the order's instruction screen, the order is chosen and sent.
            Tap(session, session.ModelOf<HeaderViewModel>(session.WaitFor<HeaderView>()).HeaderTappedCommand, row);
            var reopened = session.ModelOf<Shared.ViewModels.Ordering.OrderViewModel>(session.WaitFor<Shared.Views.Ordering.OrderView>());
            session.Run(() => reopened.SlideoutAction("instructions"));
            var instructions = session.ModelOf<Shared.ViewModels.Instructions.InstructionViewModel>(session.WaitFor<Shared.Views.Instructions.InstructionView>());
            Tap(session, instructions.InstructionTappedCommand, instructions.Instructions.Single(i => i.Instruction.Key == "DELIVERY"));
            var list = session.ModelOf<Shared.ViewModels.Instructions.InstructionListViewModel>(session.WaitFor<Shared.Views.Instructions.InstructionListView>());
            Tap(session, list.InstructionItemTapped, list.Items.Single(i => i.Abbrev == "WED"));
            session.WaitFor<Shared.Views.Instructions.InstructionView>();
            Assert.True(Platform.PressBack());
            session.WaitFor<Shared.Views.Ordering.OrderView>();
            Assert.True(Platform.PressBack());
            home = session.ModelOf<HeaderViewModel>(session.WaitFor<HeaderView>());
            Tap(session, home.SendCommand);
            select = session.ModelOf<SelectViewModel>(session.WaitFor<SelectView>());
            // With the delivery day filled in, the order is selected as soon as the select screen
            // opens.
            Assert.True(Platform.RunOnMainThread(() => select.Headers.Single().Selected));
            Tap(session, select.SendCommand);
            session.WaitFor<SendMultipleView>();
            Assert.True(Until(() => row.Header.Sent, 60));
            // The confirmation stored on the order matches the server's.
            Assert.Equal(row.Header.ConfirmationNumber, ServerConfirmation(session));
        }
    }
}
