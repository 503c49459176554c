/*
 * Runs the activation flow end to end through an AppSession. Each test answers the user-ID prompt,
 * then steps through the user, list and message screens by running their view-model commands, and
 * checks where the app lands and what was saved in the data folder. AnswerUserPrompt always comes
 * first, since it is what waits for the user screen to appear. Settings are read through
 * Platform.RunOnMainThread. The disabled-device test edits the session's server data before
 * activating, then starts a second session on the same data folder.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Phone;
using Shared.Setup;
using Shared.ViewModels.Activation;
using Shared.Views.Activation;
using Shared.Views.Headers;
using Shared.Views.Status;
using Xunit;
using static BELLABEX.Tests.NewOrderTests;

namespace BELLABEX.Tests
{
    public class ActivationTests
    {
        /// <summary>
        /// Waits for the activate-user page, sets the typed ID on its view model and taps Add. It
        /// returns without waiting for the lookup, so callers poll Users or Dialogs afterwards.
        /// </summary>
        static void AnswerUserPrompt(AppSession session, string userId)
        {
            var vm = session.ModelOf<ActivationUserViewModel>(session.WaitFor<ActivateUserView>());
            session.Run(() => vm.Text = userId);
            Tap(session, vm.AddCommand);
        }

        [Fact]
        public void ADeviceActivatedFromAnEmptyDataFolderLandsOnTheHomePage()
        {
            using var session = new AppSession();
            AnswerUserPrompt(session, "1001");
            var user = session.ModelOf<ActivationUserViewModel>(Platform.CurrentPage);
            // The Add tap resolves in the background, so the test polls for exactly one user row,
            // for up to 10 seconds, before tapping Next.
            Assert.True(Platform.WaitUntil(() => user.Users.Count == 1, TimeSpan.FromSeconds(10)));
            Tap(session, user.NextCommand);

            var list = session.ModelOf<ActivationListViewModel>(session.WaitFor<ActivateListView>());
            // The option picked by its Abbrev "REP" is what the last assertion finds stored as the
            // UserType property.
            Tap(session, list.ItemTapped, list.Options.First(o => o.Abbrev == "REP"));
            var message = session.ModelOf<ActivationMessageViewModel>(session.WaitFor<ActivateMessageView>());
            Tap(session, message.NextCommand);

            // Reaching the HeaderView marks the end of activation, and only then are the saved
            // settings checked.
            session.WaitFor<HeaderView>(60);
            Settings settings = Platform.RunOnMainThread(() => Settings.Instance);
            Assert.True(settings.Activated);
            // The supplier code is never typed, so "9110" can only come from the server's answer
            // for user 1001.
            Assert.Equal("9110", settings.User.SupplierCode);
            Assert.Contains(settings.User.Properties, p => p.Key == "UserType" && p.Value == "REP");
        }

        [Fact]
        public void AnUnknownUserIdIsRefusedAndNothingIsSaved()
        {
            using var session = new AppSession();
            AnswerUserPrompt(session, "9999");
            // An unknown ID yields an error dialog instead of a user row, and pressing Okay
            // dismisses it.
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Count > 0, TimeSpan.FromSeconds(10)));
            Assert.Equal("Error", Platform.Dialogs[0].Title);
            Platform.Dialogs[0].Press("Okay");

            Assert.IsType<ActivateUserView>(Platform.CurrentPage);
            Assert.Empty(session.ModelOf<ActivationUserViewModel>(Platform.CurrentPage).Users);
            // The absence of settings_v2.xml is the proof that nothing was written for the refused
            // ID.
            Assert.False(System.IO.File.Exists(System.IO.Path.Combine(session.DataFolder, "settings_v2.xml")));
        }

        [Fact]
        public void ADisabledDeviceShowsTheDisabledPage()
        {
            using var session = new AppSession();
            // The device ID is read before activating so that the server's Devices entry can be
            // keyed by it.
            string deviceId = Platform.RunOnMainThread(() => Settings.Instance.User.DeviceId);
            // ??= creates the Devices object when the server data has none, so the indexer
            // assignment below has a target.
            var devices = (session.Server.Api.Data["Devices"] ??= new JsonObject()).AsObject();
            devices[deviceId] = new JsonObject { ["Disabled"] = true, ["UpdateConfiguration"] = false };
            AnswerUserPrompt(session, "1001");
            var user = session.ModelOf<ActivationUserViewModel>(Platform.CurrentPage);
            Assert.True(Platform.WaitUntil(() => user.Users.Count == 1, TimeSpan.FromSeconds(10)));
            Tap(session, user.NextCommand);
            var list = session.ModelOf<ActivationListViewModel>(session.WaitFor<ActivateListView>());
            Tap(session, list.ItemTapped, list.Options.First(o => o.Abbrev == "REP"));
            var message = session.ModelOf<ActivationMessageViewModel>(session.WaitFor<ActivateMessageView>());
            Tap(session, message.NextCommand);
            session.WaitFor<StatusDisabledView>(60);
            string saved = System.IO.Path.Combine(session.DataFolder, "disabled_settings.xml");
            // The settings are copied while the device is still disabled, so the restart below
            // begins from settings that say disabled.
            System.IO.File.Copy(System.IO.Path.Combine(session.DataFolder, "settings_v2.xml"), saved);
            // Enabling ends the page's status polling, which would otherwise restart a later test's app.
            devices[deviceId]["Disabled"] = false;
            // Once the server enables the device, the running app moves from the disabled page to
            // home.
            session.WaitFor<HeaderView>(10);

            // Started again while its saved settings say disabled, the device shows the disabled page until the server enables it.
            using var restart = new AppSession(folder => System.IO.File.Copy(saved, System.IO.Path.Combine(folder, "settings_v2.xml"), true), session.DataFolder);
            restart.WaitUntilShown<StatusDisabledView>(60);
            // The server already has Disabled set to false, so the restarted app leaves the
            // disabled page for home.
            restart.WaitFor<HeaderView>(30);
        }
    }
}
