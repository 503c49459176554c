using System;
using System.Linq;
using System.Threading;
using Phone;
using Shared.Commands;
using Shared.ViewModels.Creation;
using Shared.ViewModels.Headers;
using Shared.ViewModels.Items;
using Shared.ViewModels.Sending;
using Shared.Views.Creation;
using Shared.Views.Headers;
using Shared.Views.Items;
using Shared.Views.Sending;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xunit;

namespace BELLABEX.Tests
{
    public class SendingTests
    {
        static void Tap(AppSession session, TapCommand command, object parameter = null)
        {
            Thread.Sleep(1100); // the command ignores a second tap within a second
            session.Run(() => command.Execute(parameter));
        }

        static bool Until(Func<bool> condition, int seconds = 30) => Platform.WaitUntil(condition, TimeSpan.FromSeconds(seconds));

        static string ServerConfirmation(AppSession session) { lock (session.Server.Api) return session.Server.Api.Orders.Values.Single().Confirmation; }

        /// <summary>A new Browse order (the entry type whose screen sends one order on SendSingleView) for C100 with one 10002.</summary>
        static ItemBrowseViewModel OpenBrowseOrder(AppSession session)
        {
            session.Server.Api.Data["OrderParameters"]["*"]["Parameters"]["entry type"] = "browse";
            foreach (var item in session.Server.Api.Data["Items"].AsArray()) item["GroupColor"] = "dde8f5"; // the browse screen colours groups
            Tap(session, NewOrderTests.Activate(session).NewCommand);
            var groups = session.ModelOf<GroupViewModel>(session.WaitFor<GroupSelectView>());
            Tap(session, groups.GroupTappedCommand, groups.Groups.First(g => g.ID == "NORTH"));
            var customers = session.WaitFor<CustomerSelectView>();
            Thread.Sleep(1100);
            session.Run(() => customers.FindByName<SfListView>("lstCustomers").TapItem(((CustomerViewModel)customers.BindingContext).Customers.First(c => c.Number == "C100")));
            var types = session.ModelOf<TypeViewModel>(session.WaitFor<TypeSelectView>());
            Tap(session, types.TypeTappedCommand, types.Items.First(t => t.Abbrev == "ORDER"));
            var browse = session.ModelOf<ItemBrowseViewModel>(session.WaitFor<ItemBrowseView>(60));
            session.Run(() => browse.VisibleItems.First(c => c.Item.Number == "10002").PlusCommand.Execute(null));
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
            Assert.StartsWith("9110-", confirmation);
            Assert.EndsWith(confirmation, send.StatusText);

            Tap(session, send.BackCommand);
            var row = Assert.Single(session.ModelOf<HeaderViewModel>(session.WaitFor<HeaderView>()).Headers);
            Assert.True(row.Header.Sent);
            Assert.EndsWith("CONFIRM:" + confirmation + ")", ((Shared.ViewCellModels.Headers.OrderViewCellModel)row).StatusText);
        }
    }
}
