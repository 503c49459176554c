/*
 * Groups feature tests that each change the session's server data and then drive screens.
 * HelpTests adds help, html and pdf tiles and dashboard items, then walks the type and order
 * dashboards, the help slideout and the report group. ProblemReportTests checks the zip a report
 * writes to the Outbox, both after a normal activation and after a start that fails on an
 * unreadable database file. UpdateCheckTests compares the server's version on home and from the
 * slideout. CameraConfigTests checks a read interval saved from the camera setup page. TapTile is
 * the shared way to press a dashboard tile by its bound model.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Phone;
using Rg.Plugins.Popup.Services;
using Shared.Controls.Buttons;
using Shared.Setup.Config;
using Shared.ViewCellModels.Dashboards;
using Shared.ViewModels.Creation;
using Shared.ViewModels.Dashboards;
using Shared.ViewModels.Help;
using Shared.ViewModels.Web;
using Shared.ViewPopups.Help;
using Shared.ViewPopups.Scanners;
using Shared.Views.Creation;
using Shared.Views.Dashboards;
using Shared.Views.Help;
using Shared.Views.Ordering;
using Shared.Views.Web;
using Xamarin.Forms;
using Xunit;

namespace BELLABEX.Tests
{
    public class HelpTests
    {
        /// <summary>Taps the dashboard tile whose model matches, as its button does.</summary>
        static void TapTile(AppSession session, Page dashboard, Func<object, bool> tile)
        {
            Thread.Sleep(1100);
            session.Run(() =>
            {
                // Single requires exactly one button in gridButtons to match, and throws
                // otherwise. The button's own Command runs with its binding context, as a press
                // would.
                var button = dashboard.FindByName<Grid>("gridButtons").Children.OfType<DashboardButton>().Single(b => tile(b.BindingContext));
                button.Command.Execute(button.BindingContext);
            });
        }

        /// <summary>
        /// Single tests every button on the page, so this cast assumes all of them carry a
        /// DashboardTypeViewCellModel.
        /// </summary>
        static Func<object, bool> TypeTile(string abbrev) => m => ((DashboardTypeViewCellModel)m).Item.Abbrev == abbrev;

        [Fact]
        public void TheDashboardsHelpHtmlAndPdfTilesAndTheMenusHelpShowWhatTheServerGives()
        {
            using var session = new AppSession();
            var data = session.Server.Api.Data;
            // The same document URL serves the GUIDE html tile and the pdf dashboard item.
            string document = session.Server.ServiceUrl + "/help/start.html";
            // With homescreen set to "dashboard", activation lands on the type dashboard awaited
            // below.
            data["Parameters"]["homescreen"] = "dashboard";
            var tiles = data["TypePrompts"][0]["Items"].AsArray();
            tiles.Add(new JsonObject { ["Abbrev"] = "HELP", ["Description"] = "Help", ["Action"] = "help" });
            // Parameters is a JSON string nested in JSON; the doubled braces are literal braces in
            // the interpolated string.
            tiles.Add(new JsonObject { ["Abbrev"] = "GUIDE", ["Description"] = "Guide", ["Action"] = "html", ["Parameters"] = $"{{\"Url\":\"{document}\"}}" });
            // Two grid tiles in row 0: a pdf tile in column 0, and in column 1 an items tile with
            // no parameters.
            data["OrderParameters"]["*"]["DashboardItems"] = new JsonArray(new JsonObject { ["Text"] = "Guide", ["Action"] = "pdf", ["Section"] = "grid",
                ["Row"] = 0, ["Column"] = 0, ["RowSpan"] = 1, ["ColumnSpan"] = 1, ["Parameters"] = $"{{\"Url\":\"{document}\"}}" },
                new JsonObject { ["Text"] = "Items", ["Action"] = "items", ["Section"] = "grid", ["Row"] = 0, ["Column"] = 1, ["RowSpan"] = 1, ["ColumnSpan"] = 1 });
            NewOrderTests.AnswerActivation(session);
            NewOrderTests.PickGroupAndCustomer(session, "NORTH", "C101");
            var dashboard = session.WaitFor<TypeDashboardView>();

            TapTile(session, dashboard, TypeTile("HELP"));
            var page = session.WaitFor<PageHelpView>();
            var help = session.ModelOf<PageHelpViewModel>(page);
            // The WebView source is read only after loading ends.
            Assert.True(Platform.WaitUntil(() => !help.IsLoading, TimeSpan.FromSeconds(10)));
            var source = Platform.RunOnMainThread(() => page.FindByName<Grid>("gridMain").Children.OfType<WebView>().Single().Source);
            // The help tile shows the server's sending.html, not the document given to the other
            // tiles.
            Assert.Equal(session.Server.ServiceUrl + "/help/sending.html", Assert.IsType<UrlWebViewSource>(source).Url);
            Assert.True(Platform.PressBack());

            TapTile(session, session.WaitFor<TypeDashboardView>(), TypeTile("GUIDE"));
            Assert.True(Platform.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 1, TimeSpan.FromSeconds(10)));
            // The html tile opens a ButtonHelpPopup, the only popup on the stack, showing the
            // tile's Url.
            var popup = Assert.IsType<ButtonHelpPopup>(PopupNavigation.Instance.PopupStack[0]);
            Assert.Equal(document, Platform.RunOnMainThread(() => ((UrlWebViewSource)popup.FindByName<WebView>("webView").Source).Url));

            session.Run(() => PopupNavigation.Instance.PopAsync(false));
            var model = session.ModelOf<TypeDashboardViewModel>(dashboard);
            session.Run(() => model.SlideoutAction("HELP"));
            // The help slideout lists the server's help links by description.
            var links = session.ModelOf<SlideoutHelpViewModel>(session.WaitFor<SlideoutHelpView>()).Items;
            Assert.Equal(new[] { "Getting started", "Sending orders" }, links.Select(h => h.Description));

            // The order dashboard's pdf tile downloads its document into the data folder and shows it.
            Assert.True(Platform.PressBack());
            TapTile(session, session.WaitFor<TypeDashboardView>(), TypeTile("ORDER"));
            TapTile(session, session.WaitFor<OrderDashboardView>(), m => ((DashboardViewCellModel)m).Item.Action == "pdf");
            var pdf = session.ModelOf<WebActionViewModel>(session.WaitFor<WebPDFView>());
            Assert.True(Platform.WaitUntil(() => pdf.DocumentStream != null, TimeSpan.FromSeconds(10)));
            // The download is stored in the data folder's temp subfolder under the URL's file
            // name.
            Assert.True(File.Exists(Path.Combine(session.DataFolder, "temp", "start.html")));

            // A customer whose one type is picked by itself opens that type's dashboard of its open orders.
            var report = data["TypePrompts"][2];
            report["AlwaysShow"] = false;
            // Removing the first item leaves this prompt with a single type, and the customer list
            // stops being forced, which is the case described above.
            report["Items"].AsArray().RemoveAt(0);
            data["CustomerSet"]["AlwaysShowList"] = false;
            Assert.True(Platform.PressBack());
            // An items tile that names no category opens nothing and leaves no wait screen.
            TapTile(session, session.WaitFor<OrderDashboardView>(), m => ((DashboardViewCellModel)m).Item.Action == "items");
            // An empty popup stack within 5 seconds means no wait screen was left open, and
            // Platform.Errors must stay empty.
            Assert.True(Platform.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 0, TimeSpan.FromSeconds(5)));
            Assert.Empty(Platform.Errors);
            session.WaitFor<OrderDashboardView>();
            // The HOME menu line leads back to group selection, where REPORTS opens the
            // active-orders dashboard.
            NewOrderTests.TapMenuLine(session, "HOME");
            var groups = session.ModelOf<GroupViewModel>(session.WaitFor<GroupSelectView>());
            NewOrderTests.Tap(session, groups.GroupTappedCommand, groups.Groups.Single(g => g.ID == "REPORTS"));
            var active = session.ModelOf<ActiveDashboardViewModel>(session.WaitFor<ActiveDashboardView>());
            // The new button's text joins the type's description with "CREATE NEW".
            Assert.Equal("Store survey - CREATE NEW", Platform.RunOnMainThread(() => active.NewButtonText));
        }
    }

    public class ProblemReportTests
    {
        [Fact]
        public void AReportZipsTheDatabaseAndSettingsIntoTheOutbox()
        {
            using var session = new AppSession();
            // Activate returns the home view model, whose slideout opens the report page.
            var home = NewOrderTests.Activate(session);
            session.Run(() => home.SlideoutAction("REPORT A PROBLEM"));
            var report = session.ModelOf<PageSafeViewModel>(session.WaitFor<PageSafeView>());
            NewOrderTests.Tap(session, report.SubmitCommand);
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Count > 0, TimeSpan.FromSeconds(20)));
            Assert.Equal("Complete", Platform.Dialogs[0].Title);
            // The zip is named after user 1001 and holds the database and the settings, in that
            // order.
            using var zip = ZipFile.OpenRead(Path.Combine(session.DataFolder, "Outbox", "1001_report.zip"));
            Assert.Equal(new[] { "bellabex.db", "settings_v2.xml" }, zip.Entries.Select(e => e.Name));
        }

        [Fact]
        public void AfterAFailedStartTheReportHoldsTheErrorAndActivateOpensUserSetup()
        {
            // Before the app starts, the callback writes text that is not a database, so start
            // fails and the report page appears.
            using var session = new AppSession(folder => File.WriteAllText(Path.Combine(folder, "bellabex.db"), "not a database"));
            var report = session.ModelOf<PageSafeViewModel>(session.WaitFor<PageSafeView>());
            // The Activate button stays hidden until a report has been submitted.
            Assert.False(report.ShowActivateButton);
            NewOrderTests.Tap(session, report.SubmitCommand);
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Count > 0, TimeSpan.FromSeconds(20)));
            Platform.Dialogs[0].Press("Okay");
            // No user was activated, so the zip name has nothing before "_report.zip". The
            // error.txt entry must carry the "updating database" failure.
            using (var zip = ZipFile.OpenRead(Path.Combine(session.DataFolder, "Outbox", "_report.zip")))
                Assert.Contains("updating database", new StreamReader(zip.GetEntry("error.txt").Open()).ReadToEnd());
            // Submitting reveals Activate, which leads to the settings setup page.
            Assert.True(report.ShowActivateButton);
            NewOrderTests.Tap(session, report.ActivateCommand);
            session.WaitFor<Shared.Views.Activation.ActivateSettingsView>();
        }
    }

    public class UpdateCheckTests
    {
        [Fact]
        public void ANewerServerVersionIsOfferedOnHomeAndTheSameOneIsUpToDate()
        {
            using var session = new AppSession();
            var data = session.Server.Api.Data;
            // Version checking is turned on before activation, so the server's 1.1.0 is compared
            // as soon as home appears.
            data["Parameters"]["version check enabled"] = "true";
            data["Parameters"]["version check method"] = "procedure";
            data["Version"] = "1.1.0";
            var home = NewOrderTests.Activate(session);
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Count > 0, TimeSpan.FromSeconds(20)));
            Assert.Equal("New Version Available", Platform.Dialogs[0].Title);
            Platform.Dialogs[0].Press("Yes");
            // Answering Yes is what sets PhoneDevice.UpdatePageShown.
            Assert.True(PhoneDevice.UpdatePageShown);

            // The flag is reset so the second check can show that no update page opened.
            PhoneDevice.UpdatePageShown = false;
            lock (session.Server.Api) data["Version"] = "1.0.0";
            // A manual check from the slideout, now against 1.0.0, reports "Up to Date".
            session.Run(() => home.SlideoutAction("CHECK FOR UPDATE"));
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Count > 0, TimeSpan.FromSeconds(20)));
            Assert.Equal("Up to Date", Platform.Dialogs[0].Title);
            Assert.False(PhoneDevice.UpdatePageShown);
        }
    }

    public class CameraConfigTests
    {
        [Fact]
        public void AReadIntervalSavedOnBackIsReadBackOverTheSettingsOne()
        {
            using var session = new AppSession();
            // Turning on the readinterval option exposes the field, and the interscan delay of 500
            // is what the page shows as current.
            session.Server.Api.Data["Parameters"]["camera config options"] = "readinterval";
            session.Server.Api.Data["Parameters"]["camera interscan delay"] = "500";
            var order = OrderScreenTests.OpenNewOrder(session);
            session.Run(() => order.SlideoutAction("CAMERA SCANNER SETUP"));
            var config = session.ModelOf<CameraConfigViewModel>(session.WaitFor<CameraConfig>());
            Assert.Equal("500", config.ReadIntervalCurrent);
            // The new value of 250 is saved when leaving the page with back.
            session.Run(() => config.ReadInterval = "250");
            Assert.True(Platform.PressBack());
            session.WaitFor<OrderView>();
            // The saved 250 wins over the 500 from the settings.
            Assert.Equal(250, Platform.RunOnMainThread(() => ScanConfiguration.Get(order.CurrentOrder).MillisBetweenCapture));
        }
    }
}
