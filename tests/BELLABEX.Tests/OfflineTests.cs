/*
 * End-to-end tests of offline mode. Each test starts an AppSession with its own server, activates
 * the app, drives screens through their view models, and answers dialogs through Platform.Dialogs.
 * A downloaded package is checked two ways: as files under the session's data folder, and in the
 * server's OfflineDownloads log, which is always read under a lock on the server's Api because the
 * running server shares that object. Losing the connection is simulated by disposing the server. A
 * new host is later started on the saved URL, so the app finds the same address answering again.
 * Build and Download prepare packages; Asked and Press wait for dialogs by title.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Phone;
using Shared.ViewModels.Categories;
using Shared.ViewModels.Creation;
using Shared.ViewModels.Headers;
using Shared.ViewModels.Items;
using Shared.ViewModels.Offline;
using Shared.ViewModels.Ordering;
using Shared.Views.Categories;
using Shared.Views.Creation;
using Shared.Views.Headers;
using Shared.Views.Items;
using Shared.Views.Offline;
using Shared.Views.Ordering;
using Xamarin.Forms;
using Xunit;
using static BELLABEX.Tests.NewOrderTests;

namespace BELLABEX.Tests
{
    public class OfflineTests
    {
        /// <summary>
        /// Waits up to 30 seconds for a dialog whose title matches exactly and returns the first
        /// one with that title. If none appears, the failure message lists the titles of every
        /// dialog that is open, so an unexpected prompt shows up in the failure.
        /// </summary>
        static Dialog Asked(string title)
        {
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Any(d => d.Title == title), TimeSpan.FromSeconds(30)),
                title + " was not asked; open: " + string.Join(", ", Platform.Dialogs.Select(d => d.Title)));
            return Platform.Dialogs.First(d => d.Title == title);
        }

        /// <summary>
        /// Fails as Asked does when the dialog never opens; otherwise presses the named button on
        /// the first dialog with that title.
        /// </summary>
        static void Press(string title, string button) => Asked(title).Press(button);

        [Fact]
        public void AfterADownloadAnOrderIsMadeOfflineFromTheDataAndReachesTheServerOnceItIsBack()
        {
            using var session = new AppSession();
            // Background syncing lets the order made offline be sent later by the background
            // queue; the last step of the test waits for that.
            session.Server.Api.Data["Parameters"]["sync background"] = "true";
            // With queued lookup off for every order parameter set ("*"), a scanned code is looked
            // up at once, so the UPC assertions below only need to wait 10 seconds.
            session.Server.Api.Data["OrderParameters"]["*"]["Parameters"]["queued lookup"] = "false";
            var home = Activate(session);

            // Offline setup from the side menu asks the server for a package and downloads it.
            TapMenuLine(session, "OFFLINE SETUP");
            // RequestCommand asks the server for a package; the "Download Complete" dialog only
            // appears once that package has arrived.
            Tap(session, session.ModelOf<OfflineViewModelV2>(session.WaitFor<OfflineViewV2>()).RequestCommand);
            Press("Download Complete", "Okay");
            session.WaitFor<HeaderView>();
            // The package is stored as offline.sql in an Offline folder under the session's data
            // folder.
            Assert.True(File.Exists(Path.Combine(session.DataFolder, "Offline", "offline.sql")));
            // Exactly one download has been logged, and it is for user 1001.
            lock (session.Server.Api) Assert.Equal(new[] { "1001" }, session.Server.Api.OfflineDownloads);

            // Without the server, New offers to go offline; the groups, customers and types come from the package.
            string url = session.Server.Url;
            // The URL is kept so that the same address can be served again later. While the server
            // is down, New reports "No Connection", and because a package is now on the phone it
            // offers "Go Offline".
            session.Server.Dispose();
            Tap(session, home.NewCommand);
            Press("No Connection", "Go Offline");
            var groups = session.ModelOf<GroupViewModel>(session.WaitFor<GroupSelectView>());
            Assert.Equal(new[] { "NORTH", "REPORTS" }, groups.Groups.Select(g => g.ID)); // the South route is another rep's
            Tap(session, groups.GroupTappedCommand, groups.Groups.First(g => g.ID == "NORTH"));
            TapCustomer(session, session.WaitFor<CustomerSelectView>(), "C100");
            var types = session.ModelOf<TypeViewModel>(session.WaitFor<TypeSelectView>());
            Tap(session, types.TypeTappedCommand, types.Items.First(t => t.Item.Abbrev == "ORDER"));
            var order = session.ModelOf<OrderViewModel>(session.WaitFor<OrderView>(60));

            // An item is looked up by its UPC, and items are searched by text, in the downloaded database.
            session.Run(() => order.SearchText = "071123000024");
            Tap(session, order.SearchCommand);
            // The rows are read on the main thread, where the screens update them. The wait ends
            // only when there is exactly one row and its details have been filled in from the
            // package.
            Assert.True(Platform.WaitUntil(() => Platform.RunOnMainThread(() => order.Items.Count == 1 && order.Items[0].Item.Details != null), TimeSpan.FromSeconds(10)));
            Assert.Equal("2% milk, 1 gal", order.Items[0].Item.Details.Description);
            Assert.Equal(1, order.Items[0].Item.UOM); // its default unit, priced as online
            // The total is checked separately and can appear later than the row, so it gets its
            // own wait.
            Assert.True(Platform.WaitUntil(() => Platform.RunOnMainThread(() => order.TotalModel.Values.Contains("$3.05")), TimeSpan.FromSeconds(5)));
            session.Run(() => order.SlideoutAction("search"));
            var search = session.ModelOf<SearchItemListViewModel>(session.WaitFor<SearchItemListView>());
            session.Run(() => search.SearchText = "MILK");
            Tap(session, search.SearchCommand);
            // Searching "MILK" in the downloaded database gives three results.
            Assert.True(Platform.WaitUntil(() => Platform.RunOnMainThread(() => search.ListItems.Count == 3), TimeSpan.FromSeconds(10)));
            Assert.True(Platform.PressBack()); // the first back clears the results
            Assert.True(Platform.WaitUntil(() => Platform.RunOnMainThread(() => search.ListItems.Count == 0), TimeSpan.FromSeconds(5)));
            Thread.Sleep(1100);
            Assert.True(Platform.PressBack());
            session.WaitFor<OrderView>();
            // Leaving the order returns home; the order is then held in the background queue while
            // the server is down.
            Assert.True(Platform.PressBack());
            session.WaitFor<HeaderView>();

            // The order waits in the background queue until the server answers again.
            session.Server = global::Server.Host.Start(url);
            // Waits up to 60 seconds for a server order for customer C100 with exactly one live
            // line, which is the single milk line scanned above.
            Assert.True(Platform.WaitUntil(() => { lock (session.Server.Api) return session.Server.Api.Orders.Values.Any(o => o.Customer == "C100" && o.Live.Count() == 1); },
                TimeSpan.FromSeconds(60)), "the order did not reach the server");
        }

        [Fact]
        public void WithoutDataNoConnectionOffersOnlyCheckAgainAndANewOrdersFirstStepDownloadsANewPackageAskingOnceThereIsData()
        {
            using var session = new AppSession();
            session.Server.Api.Data["Parameters"]["offline auto online"] = "true";
            session.Server.Api.Data["Parameters"]["offline auto prompt"] = "true";
            var home = Activate(session);
            string url = session.Server.Url;
            session.Server.Dispose();
            Tap(session, home.NewCommand);
            var noConnection = Asked("No Connection");
            // Nothing has been downloaded yet, so the dialog has no "Go Offline" button, only
            // these two.
            Assert.Equal(new[] { "Check Again", "Return Home" }, noConnection.Buttons);

            // The server is back with a package built for the user.
            session.Server = global::Server.Host.Start(url);
            // The package is built before "Check Again", so it already exists when the app reaches
            // the server. The download then happens without any question before group selection
            // opens.
            Build(session);
            noConnection.Press("Check Again");
            session.WaitFor<GroupSelectView>();
            // This time the package's item_lookup file is checked, again under the Offline folder.
            Assert.True(File.Exists(Path.Combine(session.DataFolder, "Offline", "item_lookup")));
            lock (session.Server.Api) Assert.Equal(new[] { "1001" }, session.Server.Api.OfflineDownloads);
            // Fetching a package while connected leaves the app online.
            Assert.False(Platform.RunOnMainThread(() => Shared.Setup.Settings.Instance.IsOffline));

            // A newer package is downloaded at the next new order once the user agrees.
            Assert.True(Platform.PressBack());
            session.WaitFor<HeaderView>();
            Thread.Sleep(1100);
            // A second build makes a newer package. The next New asks "Data Update Needed", and
            // "Yes" logs a second download for user 1001.
            Build(session);
            Tap(session, home.NewCommand);
            Press("Data Update Needed", "Yes");
            session.WaitFor<GroupSelectView>();
            lock (session.Server.Api) Assert.Equal(new[] { "1001", "1001" }, session.Server.Api.OfflineDownloads);
        }

        [Fact]
        public void DownloadOnTheSetupScreenFetchesTheNewerPackageWhoseListsAndBrowseAnswerWhileTheServerIsStopped()
        {
            using var session = new AppSession();
            var home = Activate(session);
            // The package must be built before the setup screen can offer DOWNLOAD.
            Build(session);
            Download(session, home);

            // An item is added on the server and the package rebuilt: DOWNLOAD fetches the newer one.
            session.Server.Api.Data["Items"].AsArray().Add(JsonNode.Parse("{\"Number\":\"10012\",\"Description\":\"Iced tea, 12 pk\",\"GroupId\":\"BEVERAGE\",\"GroupDescription\":\"Beverages\",\"CategoryId1\":\"BEVERAGE\",\"CategoryId2\":\"BEVERAGE\"}"));
            Build(session);
            Download(session, home);
            lock (session.Server.Api) Assert.Equal(new[] { "1001", "1001" }, session.Server.Api.OfflineDownloads);

            // Offline, the order's lists and a browse list come from the downloaded database.
            session.Server.Dispose();
            Tap(session, home.NewCommand);
            Press("No Connection", "Go Offline");
            PickGroupAndCustomer(session, "NORTH", "C100");
            var types = session.ModelOf<TypeViewModel>(session.WaitFor<TypeSelectView>());
            Tap(session, types.TypeTappedCommand, types.Items.First(t => t.Item.Abbrev == "ORDER"));
            var order = session.ModelOf<OrderViewModel>(session.WaitFor<OrderView>(60));
            session.Run(() => order.SlideoutAction("lists"));
            var lists = session.ModelOf<OrderCategoryViewModel>(session.WaitFor<OrderCategoryView>());
            // The lists appear in this order, with the "*" entry first.
            Assert.Equal(new[] { "*", "DAIRY", "BAKERY", "BEVERAGE" }, lists.Categories.Select(c => c.Category.ID));
            Tap(session, lists.CategoryTappedCommand, lists.Categories.First(c => c.Category.ID == "BEVERAGE"));
            var browse = session.ModelOf<ItemBrowseViewModel>(session.WaitFor<ItemBrowseView>());
            // Item numbers are sorted before comparing, so only which items are shown is checked,
            // not their order; 10012 comes from the second package.
            Assert.Equal(new[] { "10007", "10008", "10012" }, Platform.RunOnMainThread(() => browse.VisibleItems.Select(c => c.Item.Number).OrderBy(n => n).ToArray()));
        }

        /// <summary>DOWNLOAD on the offline setup screen once it has seen the server's package; ends at home.</summary>
        static void Download(AppSession session, HeaderViewModel home)
        {
            // Opens the setup screen from the side menu, the same way the first test does.
            TapMenuLine(session, "OFFLINE SETUP");
            var setup = session.ModelOf<OfflineViewModelV2>(session.WaitFor<OfflineViewV2>());
            // DOWNLOAD is tapped only after IsDownloadVisible turns true, which can take up to 10
            // seconds.
            Assert.True(Platform.WaitUntil(() => Platform.RunOnMainThread(() => setup.IsDownloadVisible), TimeSpan.FromSeconds(10)));
            Tap(session, setup.DownloadCommand);
            session.WaitFor<HeaderView>();
        }

        /// <summary>Has the server build user 1001's package, as its own schedule would.</summary>
        static void Build(AppSession session)
        {
            using var http = new System.Net.Http.HttpClient();
            // Posts the user's supplier code and user id (the same values OrderTests puts on the
            // phone) to the offline request endpoint. The call blocks on Result and fails the test
            // unless the status is a success.
            Assert.True(http.PostAsync(session.Server.ServiceUrl + "/offline/request", new System.Net.Http.StringContent(
                "{\"User\":{\"SupplierCode\":\"9110\",\"Properties\":[{\"Key\":\"UserId\",\"Value\":\"1001\"}]}}")).Result.IsSuccessStatusCode);
        }
    }
}
