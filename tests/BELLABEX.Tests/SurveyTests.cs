/*
 * Two end-to-end survey tests. The first answers both dashboard buttons, goes home, reloads the
 * headers from storage and sends, then reads the answers the server received. The second adds an
 * item-list question to the server's SURVEY parameters, picks one item, checks the count on its
 * button, then starts over. Both clear HeaderContainer and repopulate it from Settings before
 * inspecting, so they prove the answers were stored as they changed rather than only held in
 * memory.
 */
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
            // The buttons are view children, so they are read on the main thread. The count of 2
            // is the SURVEY instructions the test server supplies when nothing is added.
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
            // Orders is shared with the server, so every read takes the lock on Api. The wait ends
            // once any order has a confirmation, with a 30-second limit.
            Assert.True(Platform.WaitUntil(() => { lock (session.Server.Api) return orders.Values.Any(o => o.Confirmation != null); }, TimeSpan.FromSeconds(30)));
            lock (session.Server.Api)
            {
                // The instructions arrive as Key/Value pairs. STOCKED is the checkbox, sent as
                // "1". VISITED holds the stamped time, so it is only checked for being non-empty.
                var answers = orders.Values.Single().Header["Instructions"].AsArray().ToDictionary(i => (string)i["Key"], i => (string)i["Value"]);
                Assert.Equal("1", answers["STOCKED"]);
                Assert.False(string.IsNullOrEmpty(answers["VISITED"]));
            }
        }

        [Fact]
        public void AnItemListQuestionCountsTheChosenItemsAndStartOverDeletesTheSurvey()
        {
            using var session = new AppSession();
            // The question is appended to the end of the list, so it becomes the last dashboard
            // button, which is the one picked below. Its Parameter is JSON inside a JSON string,
            // hence the doubled escaping.
            session.Server.Api.Data["OrderParameters"]["SURVEY"]["Instructions"].AsArray().Add(System.Text.Json.Nodes.JsonNode.Parse(
                "{\"Key\":\"CHECKS\",\"Description\":\"Checks done\",\"Type\":\"htmllist\",\"Parameter\":\"{\\\"HtmlItemHeight\\\":60,\\\"HtmlFontSize\\\":16}\",\"Items\":[{\"ParentKey\":\"CHECKS\",\"Abbrev\":\"DATES\",\"Description\":\"Dates\"},{\"ParentKey\":\"CHECKS\",\"Abbrev\":\"PRICES\",\"Description\":\"Prices\"}]}"));
            StartReport(session, "SURVEY");
            var dashboard = session.WaitFor<CustomSurveyDashboardView>();
            var button = Platform.RunOnMainThread(() => dashboard.FindByName<Grid>("gridButtons").Children.OfType<SurveyButton>().Last());
            session.Run(() => button.OnTapped(button));
            var list = session.ModelOf<CustomSurveyItemsViewModel>(session.WaitFor<CustomSurveyItemView>());
            Assert.Equal(new[] { "Dates", "Prices" }, list.Items.Select(i => i.HtmlDetail));
            // Items[1] is Prices, the second entry in the added question's Items.
            session.Run(() => list.ItemTappedCommand.Execute(list.Items[1]));
            Assert.True(list.Items[1].IsSolved);
            Tap(session, list.BackCommand); // DONE
            session.WaitFor<CustomSurveyDashboardView>();
            // The response counts solved items against the total: one chosen of the two listed
            // gives "1 of 2 solved".
            Assert.Equal("1 of 2 solved", Platform.RunOnMainThread(() => ((SurveyButtonViewCellModel)button.BindingContext).Response));

            // START OVER, once agreed, deletes the survey with its answers and returns home.
            session.Run(() => session.ModelOf<CustomSurveyDashboardViewModel>(dashboard).SlideoutAction("start over"));
            // The confirmation appears as a dialog titled "Delete?". Nothing is deleted until Yes
            // is pressed on it.
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Any(d => d.Title == "Delete?"), TimeSpan.FromSeconds(10)));
            Platform.Dialogs.First(d => d.Title == "Delete?").Press("Yes");
            Assert.True(session.ModelOf<HeaderViewModel>(session.WaitFor<HeaderView>()).NoHeadersExist);
            session.Run(() => { HeaderContainer.Clear(); HeaderContainer.Populate(Settings.Instance); });
            // After START OVER the survey still loads from storage, flagged Deleted, with the item
            // list's answer still attached. It is the last instruction because the question was
            // appended.
            var survey = Assert.Single(HeaderContainer.All);
            Assert.True(survey.Deleted);
            Assert.Equal(new[] { "PRICES" }, survey.Instructions.Last().ValueSet); // the choice was saved as it was made
        }
    }
}
