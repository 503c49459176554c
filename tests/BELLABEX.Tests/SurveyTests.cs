using System;
using System.Linq;
using BELLABEX.Custom.Controls;
using BELLABEX.Custom.ViewModels;
using BELLABEX.Custom.Views;
using Phone;
using Shared.Ordering.Containers;
using Shared.Setup;
using Shared.ViewModels.Headers;
using Shared.ViewModels.Sending;
using Shared.Views.Headers;
using Shared.Views.Sending;
using Xamarin.Forms;
using Xunit;
using static BELLABEX.Tests.NewOrderTests;

namespace BELLABEX.Tests
{
    public class SurveyTests
    {
        [Fact]
        public void ASurveyAnsweredOnItsDashboardAndSentFromHomeReachesTheServer()
        {
            using var session = new AppSession();
            StartReport(session, "SURVEY");
            var dashboard = session.WaitFor<CustomSurveyDashboardView>();
            var buttons = Platform.RunOnMainThread(() => dashboard.FindByName<Grid>("gridButtons").Children.OfType<SurveyButton>().ToList());
            Assert.Equal(2, buttons.Count);
            session.Run(() => buttons.ForEach(b => b.OnTapped(b))); // the checkbox turns Yes, the button stamps the time
            Tap(session, session.ModelOf<CustomSurveyDashboardViewModel>(dashboard).BackCommand); // BACK on the screen
            session.WaitFor<HeaderView>();

            // The answers were saved as they changed: the survey read back from the database sends them.
            session.Run(() => { HeaderContainer.Clear(); HeaderContainer.Populate(Settings.Instance); });
            Tap(session, session.ModelOf<HeaderViewModel>(Platform.CurrentPage).SendCommand);
            var select = session.ModelOf<SelectViewModel>(session.WaitFor<SelectView>());
            Assert.True(Assert.Single(select.Headers).Selected);
            Tap(session, select.SendCommand);
            var orders = session.Server.Api.Orders;
            Assert.True(Platform.WaitUntil(() => { lock (session.Server.Api) return orders.Values.Any(o => o.Confirmation != null); }, TimeSpan.FromSeconds(30)));
            lock (session.Server.Api)
            {
                var answers = orders.Values.Single().Header["Instructions"].AsArray().ToDictionary(i => (string)i["Key"], i => (string)i["Value"]);
                Assert.Equal("1", answers["STOCKED"]);
                Assert.False(string.IsNullOrEmpty(answers["VISITED"]));
            }
        }
    }
}
