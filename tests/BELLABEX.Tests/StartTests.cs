using System.IO;
using Phone;
using Shared.ViewModels.Help;
using Shared.Views.Activation;
using Shared.Views.Help;
using Shared.Views.Startup;
using Xunit;

namespace BELLABEX.Tests
{
    public class StartTests
    {
        [Fact]
        public void ANewDeviceStartsAtTheSplashThenSupplierActivation()
        {
            using var session = new AppSession();
            session.WaitUntilShown<StartupSplashView>();
            session.WaitUntilShown<ActivateSupplierView>();
            // The brand's supplier code goes out at once; its answer is awaited so that no reply reaches a later test's app.
            session.WaitFor<ActivateUserView>();
        }

        [Fact]
        public void AStartStepThatThrowsLandsOnSafeModeNamingTheStep()
        {
            // A database file that is not a database makes the "updating database" step throw.
            using var session = new AppSession(folder => File.WriteAllText(Path.Combine(folder, "bellabex.db"), "not a database"));
            var page = session.WaitFor<PageSafeView>();
            Assert.Equal("updating database", session.ModelOf<PageSafeViewModel>(page).Line);
        }
    }
}
