using Shared.Views.Activation;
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
    }
}
