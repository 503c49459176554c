/*
 * Follows one check-in order from creation to completed package. The order is made through a
 * group, customer C100 and the CHECKIN type, and the same Order object is then handed to every
 * StartCheckIn call. StartCheckIn opens its package list, where search text narrows the packages
 * and a search or tap opens the order screen for one item. Home presses back to the header page
 * between steps, so each later StartCheckIn builds a fresh package list whose Progress and
 * Backcolor reflect the counts made so far.
 */
using System;
using System.Linq;
using Phone;
using Shared.Ordering.Starters;
using Shared.Setup;
using Shared.ViewCellModels.Items;
using Shared.ViewModels.CheckIn;
using Shared.ViewModels.Creation;
using Shared.ViewModels.Ordering;
using Shared.Views.CheckIn;
using Shared.Views.Creation;
using Shared.Views.Headers;
using Shared.Views.Ordering;
using Xamarin.Forms;
using Xunit;
using static BELLABEX.Tests.NewOrderTests;

namespace BELLABEX.Tests
{
    public class CheckInTests
    {
        /// <summary>What HeaderViewModel does on a tap of a check-in order (BELLABEX's CustomStarter takes that tap first).</summary>
        static CheckInFilterViewModel StartCheckIn(AppSession session, Shared.Ordering.Headers.Order order)
        {
            session.Run(() => new CheckInStarter(Platform.CurrentPage.Navigation, Settings.Instance, order).Start(false));
            return session.ModelOf<CheckInFilterViewModel>(session.WaitFor<CheckInFilterView>());
        }

        static void Home(AppSession session)
        {
            // PressBack must report that it was handled, and it must lead to the header page.
            Assert.True(Platform.PressBack());
            session.WaitFor<HeaderView>();
        }

        static OrderViewModel OrderScreen(AppSession session) => session.ModelOf<OrderViewModel>(session.WaitFor<OrderView>());

        [Fact]
        public void APackagesItemsCheckedInChangeItsStatus()
        {
            using var session = new AppSession();
            // Written to the server data before activation, so the phone receives it with its
            // parameters.
            session.Server.Api.Data["OrderParameters"]["*"]["Parameters"]["queued lookup"] = "false";
            StartNewInGroup(session, Activate(session), "NORTH");
            TapCustomer(session, session.WaitFor<CustomerSelectView>(), "C100");
            var types = session.ModelOf<TypeViewModel>(session.WaitFor<TypeSelectView>());
            Tap(session, types.TypeTappedCommand, types.Items.Single(i => i.Abbrev == "CHECKIN"));
            // This order is reused by every StartCheckIn below, so they all show the same packages
            // and counts.
            var order = OrderScreen(session).CurrentOrder;

            // Typing narrows the packages; search opens the one left, and its item is checked in on the order screen.
            var packages = StartCheckIn(session, order);
            Assert.Equal(new[] { "Tote 0012345001", "Tote 0012345002" }, packages.Filters.Select(f => f.Description));
            // Both the change command and SearchText are set, as typing would do. Only PKG2 ("Tote
            // 0012345002") contains "5002".
            session.Run(() => { packages.SearchTextChangedCommand.Execute("5002"); packages.SearchText = "5002"; });
            Assert.Equal("PKG2", Assert.Single(packages.Filters).Filter.Abbrev);
            Tap(session, packages.SearchCommand);
            var screen = OrderScreen(session);
            session.Run(() => screen.SearchText = "10003");
            Tap(session, screen.SearchCommand);
            // A row counts as found only once its Details are loaded, not merely when it appears.
            Assert.True(Platform.WaitUntil(() => Platform.RunOnMainThread(() => screen.Items.Count == 1 && screen.Items[0].Item.Details != null), TimeSpan.FromSeconds(10)));
            Assert.IsType<CheckInItemViewCellModel>(Platform.RunOnMainThread(() => screen.Items[0]));
            Home(session);

            var reader = order.ParameterReader;
            // Filters[1] is PKG2, the package searched above. Viewing its item counted nothing, so
            // it shows "0 / 1".
            var package = StartCheckIn(session, order).Filters[1];
            Assert.Equal(("0 / 1", reader.CheckInIncompleteColor), Platform.RunOnMainThread(() => (package.Progress, package.Backcolor)));

            // The shipped quantity (3) checked in completes the package.
            Tap(session, session.ModelOf<CheckInFilterViewModel>(Platform.CurrentPage).FilterTappedCommand, package);
            screen = OrderScreen(session);
            Assert.True(Platform.WaitUntil(() => Platform.RunOnMainThread(() => screen.Items.Count == 1), TimeSpan.FromSeconds(10)));
            // Two plus taps are enough to reach the shipped 3, so the row already held one before
            // them.
            session.Run(() => { screen.Items[0].PlusCommand.Execute(null); screen.Items[0].PlusCommand.Execute(null); });
            Home(session);
            package = StartCheckIn(session, order).Filters[1];
            Assert.Equal(("1 / 1", reader.CheckInCompleteColor), Platform.RunOnMainThread(() => (package.Progress, package.Backcolor)));
        }
    }
}
