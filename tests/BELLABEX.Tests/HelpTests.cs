using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Phone;
using Shared.Setup.Config;
using Shared.ViewModels.Help;
using Shared.ViewPopups.Scanners;
using Shared.Views.Help;
using Shared.Views.Ordering;
using Xamarin.Forms;
using Xunit;

namespace BELLABEX.Tests
{
    public class HelpTests
    {
        [Fact]
        public void TheSideMenuListsTheConfigurationsHelpAndAScreensHelpPageShowsTheAddressTheServerGivesForIt()
        {
            using var session = new AppSession();
            var home = NewOrderTests.Activate(session);
            session.Run(() => home.SlideoutAction("HELP"));
            var links = session.ModelOf<SlideoutHelpViewModel>(session.WaitFor<SlideoutHelpView>()).Items;
            Assert.Equal(new[] { "Getting started", "Sending orders" }, links.Select(h => h.Description));

            // The type dashboard's help tile opens this page for its screen.
            session.Run(() => Platform.CurrentPage.Navigation.PushAsync(new PageHelpView("TYPE DASHBOARD"), false));
            var page = session.WaitFor<PageHelpView>();
            var help = session.ModelOf<PageHelpViewModel>(page);
            Assert.True(Platform.WaitUntil(() => !help.IsLoading, TimeSpan.FromSeconds(10)));
            var source = Platform.RunOnMainThread(() => page.FindByName<Grid>("gridMain").Children.OfType<WebView>().Single().Source);
            Assert.Equal(session.Server.ServiceUrl + "/help/sending.html", Assert.IsType<UrlWebViewSource>(source).Url);
        }
    }

    public class ProblemReportTests
    {
        [Fact]
        public void AReportZipsTheDatabaseAndSettingsIntoTheOutbox()
        {
            using var session = new AppSession();
            var home = NewOrderTests.Activate(session);
            session.Run(() => home.SlideoutAction("REPORT A PROBLEM"));
            var report = session.ModelOf<PageSafeViewModel>(session.WaitFor<PageSafeView>());
            NewOrderTests.Tap(session, report.SubmitCommand);
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Count > 0, TimeSpan.FromSeconds(20)));
            Assert.Equal("Complete", Platform.Dialogs[0].Title);
            using var zip = ZipFile.OpenRead(Path.Combine(session.DataFolder, "Outbox", "1001_report.zip"));
            Assert.Equal(new[] { "bellabex.db", "settings_v2.xml" }, zip.Entries.Select(e => e.Name));
        }

        [Fact]
        public void AfterAFailedStartTheReportHoldsTheErrorAndActivateOpensUserSetup()
        {
            using var session = new AppSession(folder => File.WriteAllText(Path.Combine(folder, "bellabex.db"), "not a database"));
            var report = session.ModelOf<PageSafeViewModel>(session.WaitFor<PageSafeView>());
            Assert.False(report.ShowActivateButton);
            NewOrderTests.Tap(session, report.SubmitCommand);
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Count > 0, TimeSpan.FromSeconds(20)));
            Platform.Dialogs[0].Press("Okay");
            using (var zip = ZipFile.OpenRead(Path.Combine(session.DataFolder, "Outbox", "_report.zip")))
                Assert.Contains("updating database", new StreamReader(zip.GetEntry("error.txt").Open()).ReadToEnd());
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
            data["Parameters"]["version check enabled"] = "true";
            data["Parameters"]["version check method"] = "procedure";
            data["Version"] = "1.1.0";
            var home = NewOrderTests.Activate(session);
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Count > 0, TimeSpan.FromSeconds(20)));
            Assert.Equal("New Version Available", Platform.Dialogs[0].Title);
            Platform.Dialogs[0].Press("Yes");
            Assert.True(PhoneDevice.UpdatePageShown);

            PhoneDevice.UpdatePageShown = false;
            lock (session.Server.Api) data["Version"] = "1.0.0";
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
            session.Server.Api.Data["Parameters"]["camera config options"] = "readinterval";
            session.Server.Api.Data["Parameters"]["camera interscan delay"] = "500";
            var order = OrderScreenTests.OpenNewOrder(session);
            session.Run(() => order.SlideoutAction("CAMERA SCANNER SETUP"));
            var config = session.ModelOf<CameraConfigViewModel>(session.WaitFor<CameraConfig>());
            Assert.Equal("500", config.ReadIntervalCurrent);
            session.Run(() => config.ReadInterval = "250");
            Assert.True(Platform.PressBack());
            session.WaitFor<OrderView>();
            Assert.Equal(250, Platform.RunOnMainThread(() => ScanConfiguration.Get(order.CurrentOrder).MillisBetweenCapture));
        }
    }
}
