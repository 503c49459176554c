/*
 * Holds the navigation helpers that the other test classes import with using static, along with
 * tests of creating, reopening and deleting orders. Every helper drives the app through
 * AppSession: taps are preceded by a pause of just over a second, commands and UI changes run on
 * the main thread through session.Run, and the next page is awaited with WaitFor. Activate answers
 * the activation prompts and returns the home page's model, from which StartNewInGroup,
 * StartNewOfType and CreateOrder walk from group to customer to type. The tests change server data
 * before activation, restart on a kept data folder, and delete an order by swiping.
 */
using System;
using System.Linq;
using System.Threading;
using BELLABEX.Custom.ViewCellModels;
using BELLABEX.Custom.Views;
using Phone;
using Rg.Plugins.Popup.Services;
using Shared.Controls.Panels;
using Shared.Ordering.Containers;
using Shared.ViewCellModels.Headers;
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
    public class NewOrderTests
    {
        internal static void Tap(AppSession session, Shared.Commands.TapCommand command, object parameter = null)
        {
            Thread.Sleep(1100); // the command ignores a second tap within a second
            session.Run(() => command.Execute(parameter));
        }

        /// <summary>Opens the side menu (☰) of the page on screen and taps its line with the given text.</summary>
        internal static void TapMenuLine(AppSession session, string text)
        {
            // Waits as Tap does, because this tap also goes through a gesture recognizer that
            // ignores repeats.
            Thread.Sleep(1100);
            session.Run(() =>
            {
                // The ☰ label is found in the page's first HeaderPanel, and sending its tap
                // gesture opens the side menu as a popup.
                var button = Platform.CurrentPage.Descendants().OfType<HeaderPanel>().First().FindByName<Label>("lblMenu");
                ((TapGestureRecognizer)button.GestureRecognizers[0]).SendTapped(button);
                // The line is found on the topmost popup by its exact text, and the tap is sent to
                // its parent view, which holds the gesture recognizer.
                var line = PopupNavigation.Instance.PopupStack.Last().Descendants().OfType<Label>().Single(l => l.Text == text);
                ((TapGestureRecognizer)((View)line.Parent).GestureRecognizers[0]).SendTapped((View)line.Parent);
            });
        }

        /// <summary>The texts of the totals panel in a list's first row, as the row shows them.</summary>
        internal static string[] FirstRowTotals(Page page, string list) => Platform.RunOnMainThread(() =>
            ((ViewCell)((ITemplatedItemsView<Cell>)page.FindByName<ListView>(list)).TemplatedItems[0]).View.Descendants()
                .OfType<TotalPanel>().Single().Children.OfType<Label>().Select(l => l.Text).ToArray());

        /// <summary>The activation steps of ActivationTests: user 1001 as a REP, ending on the home page.</summary>
        public static HeaderViewModel Activate(AppSession session)
        {
            AnswerActivation(session);
            // Allows 60 seconds, because the app restarts after activation before the home page
            // appears.
            return session.ModelOf<HeaderViewModel>(session.WaitFor<HeaderView>(60));
        }

        /// <summary>Answers the activation prompts; the app then restarts on its home screen.</summary>
        internal static void AnswerActivation(AppSession session)
        {
            var user = session.ModelOf<ActivationUserViewModel>(session.WaitFor<ActivateUserView>());
            session.Run(() => user.Text = "1001");
            Tap(session, user.AddCommand);
            // Waits until the entered user is listed before tapping Next.
            Assert.True(Platform.WaitUntil(() => user.Users.Count == 1, TimeSpan.FromSeconds(10)));
            Tap(session, user.NextCommand);
            var list = session.ModelOf<ActivationListViewModel>(session.WaitFor<ActivateListView>());
            // The REP role is chosen by its abbreviation among the options.
            Tap(session, list.ItemTapped, list.Options.First(o => o.Abbrev == "REP"));
            var message = session.ModelOf<ActivationMessageViewModel>(session.WaitFor<ActivateMessageView>());
            Tap(session, message.NextCommand);
        }

        /// <summary>Picks a group on the group screen the New command (or the side menu) opens.</summary>
        internal static void StartNewInGroup(AppSession session, HeaderViewModel home, string groupId, bool fromMenu = false)
        {
            if (fromMenu)
                TapMenuLine(session, "START A NEW ORDER");
            else
                Tap(session, home.NewCommand);
            var groups = session.ModelOf<GroupViewModel>(session.WaitFor<GroupSelectView>());
            // Single throws unless exactly one group has this ID.
            Tap(session, groups.GroupTappedCommand, groups.Groups.Single(g => g.ID == groupId));
        }

        /// <summary>New, group NORTH, the customer, then the type; the header made opens next.</summary>
        internal static void StartNewOfType(AppSession session, HeaderViewModel home, string customer, string type)
        {
            StartNewInGroup(session, home, "NORTH");
            TapCustomer(session, session.WaitFor<CustomerSelectView>(), customer);
            var types = session.ModelOf<TypeViewModel>(session.WaitFor<TypeSelectView>());
            Tap(session, types.TypeTappedCommand, types.Items.Single(i => i.Abbrev == type));
        }

        /// <summary>New in the one-customer REPORTS group, whose customer list is skipped, then the report type.</summary>
        internal static void StartReport(AppSession session, string type)
        {
            // With AlwaysShowList off, the one-customer group skips the customer list, so the type
            // page follows the group straight away.
            session.Server.Api.Data["CustomerSet"]["AlwaysShowList"] = false;
            StartNewInGroup(session, Activate(session), "REPORTS");
            var types = session.ModelOf<TypeViewModel>(session.WaitFor<TypeSelectView>());
            // The first word of the type page's header string is R1, which shows the group's
            // customer was chosen without the list.
            Assert.Equal("R1", Platform.RunOnMainThread(() => types.PrimaryHeaderDisplayString).Split(' ')[0]);
            Tap(session, types.TypeTappedCommand, types.Items.Single(i => i.Abbrev == type));
        }

        internal static void PickGroupAndCustomer(AppSession session, string groupId, string number)
        {
            // Allows 60 seconds here too, as this helper is also used right after a restart.
            var groups = session.ModelOf<GroupViewModel>(session.WaitFor<GroupSelectView>(60));
            Tap(session, groups.GroupTappedCommand, groups.Groups.Single(g => g.ID == groupId));
            TapCustomer(session, session.WaitFor<CustomerSelectView>(), number);
        }

        internal static void TapCustomer(AppSession session, Page page, string number)
        {
            Thread.Sleep(1100);
            session.Run(() =>
            {
                var list = page.FindByName<SfListView>("lstCustomers");
                // SfListView.TapItem raises the list's tap for the customer found by number, as a
                // user's tap would.
                list.TapItem(((CustomerViewModel)page.BindingContext).Customers.Single(c => c.Number == number));
            });
        }

        static HeaderViewModel CreateOrder(AppSession session, HeaderViewModel home)
        {
            StartNewInGroup(session, home, "NORTH");
            TapCustomer(session, session.WaitFor<CustomerSelectView>(), "C101");
            var types = session.ModelOf<TypeViewModel>(session.WaitFor<TypeSelectView>());
            // Every type row must be the custom ImperialTypeItemViewCellModel.
            Assert.All(types.Items, i => Assert.IsType<ImperialTypeItemViewCellModel>(i));
            Tap(session, types.TypeTappedCommand, types.Items.Single(i => i.Abbrev == "ORDER"));
            // Leaving an order with no items discards it, so one item is entered by number.
            var order = session.ModelOf<OrderViewModel>(session.WaitFor<OrderView>());
            session.Run(() => order.SearchText = "10001");
            Tap(session, order.TextDoneCommand);
            // Entry by number adds the line asynchronously. The wait makes sure the order is not
            // empty before going back, since an empty order would be discarded.
            Assert.True(Platform.WaitUntil(() => order.Items.Count == 1, TimeSpan.FromSeconds(10)));
            Assert.True(Platform.PressBack());
            return session.ModelOf<HeaderViewModel>(session.WaitFor<HeaderView>());
        }

        [Fact]
        public void ANewOrderPickedByGroupCustomerAndTypeIsListedAgainAndReopensOnTheNextStart()
        {
            string folder;
            using (var first = new AppSession())
            {
                // The first session's data folder is kept after that session is disposed. The
                // second session starts on it and waits for the home page without being activated
                // again.
                Assert.Single(CreateOrder(first, Activate(first)).Headers);
                folder = first.DataFolder;
            }
            using var session = new AppSession(dataFolder: folder);
            var page = session.WaitFor<HeaderView>(60);
            var home = session.ModelOf<HeaderViewModel>(page);
            var row = Assert.Single(home.Headers);
            Assert.Equal("C101", row.CustomerNumber);
            Assert.Equal("Regular order", row.OrderType);
            // The totals come as label and value pairs: one item, quantity 1, and the cost of one
            // 10001. The last pair is blank.
            Assert.Equal(new[] { "Items", "1", "Quantity", "1", "Cost", "$3.10", "", "" }, FirstRowTotals(page, "lstHeaders"));
            Tap(session, home.HeaderTappedCommand, row);
            var order = session.ModelOf<OrderViewModel>(session.WaitFor<OrderView>());
            Assert.True(Platform.WaitUntil(() => order.Items.Count == 1, TimeSpan.FromSeconds(10)));
            Assert.Equal("10001", order.Items[0].Item.Number);
        }

        [Fact]
        public void TheReportsGroupFromTheSideMenuShowsTheCustomCustomerList()
        {
            using var session = new AppSession();
            StartNewInGroup(session, Activate(session), "REPORTS", fromMenu: true);
            session.WaitFor<CustomCustomerListView>();
        }

        [Fact]
        public void DeletingAnOrderFromTheHomeListRemovesItForGood()
        {
            using var session = new AppSession();
            // Background sync is on, so the order reaches the server's Orders and its deletion is
            // sent later too.
            session.Server.Api.Data["Parameters"]["sync background"] = "true";
            var home = CreateOrder(session, Activate(session));
            var row = (OrderViewCellModel)Assert.Single(home.Headers);
            var orders = session.Server.Api.Orders;
            // Orders is read under the lock on the Api object, which the fake server shares with
            // the sync.
            Assert.True(Platform.WaitUntil(() => { lock (session.Server.Api) return orders.Count == 1; }, TimeSpan.FromSeconds(30)));

            // Swiping right on the row asks whether to delete it.
            Tap(session, row.SwipeRightCommand);
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Count > 0, TimeSpan.FromSeconds(10)));
            Assert.Equal("Delete?", Platform.Dialogs[0].Title);
            Platform.Dialogs[0].Press("Yes");

            Assert.True(Platform.WaitUntil(() => home.Headers.Count == 0, TimeSpan.FromSeconds(10)));
            Assert.True(session.ModelOf<HeaderViewModel>(Platform.CurrentPage).NoHeadersExist);
            session.Run(() =>
            {
                // Reloading HeaderContainer from Settings shows the header is still stored, with
                // Deleted set, while the server's copy is removed.
                HeaderContainer.Clear();
                HeaderContainer.Populate(Shared.Setup.Settings.Instance);
            });
            Assert.True(Assert.Single(HeaderContainer.All).Deleted);
            Assert.True(Platform.WaitUntil(() => { lock (session.Server.Api) return orders.Count == 0; }, TimeSpan.FromSeconds(30)));
        }

        [Fact]
        public void AGroupWithoutCustomersTakesTheProblemAlertToUserSetup()
        {
            using var session = new AppSession();
            // Groups[1] gets an empty customer array. The test then picks SOUTH and expects the
            // problem dialog.
            session.Server.Api.Data["Groups"][1]["Customers"] = new System.Text.Json.Nodes.JsonArray();
            StartNewInGroup(session, Activate(session), "SOUTH");
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Count > 0, TimeSpan.FromSeconds(10)));
            Assert.Equal("A Problem Has Occurred", Platform.Dialogs[0].Title);
            Platform.Dialogs[0].Press("User Setup");
            session.WaitFor<ActivateSettingsView>();
        }

        [Fact]
        public void WithoutTheGroupPromptNewGoesStraightToEveryCustomer()
        {
            using var session = new AppSession();
            // With the group prompt off, New skips the group page and lists the customers of every
            // group, six in the seeded data.
            session.Server.Api.Data["Parameters"]["prompt group"] = "false";
            Tap(session, Activate(session).NewCommand);
            var customers = session.ModelOf<CustomerViewModel>(session.WaitFor<CustomerSelectView>());
            Assert.Equal(6, customers.Customers.Count);
        }
    }
}
