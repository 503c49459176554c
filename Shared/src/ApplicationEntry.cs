using Shared.Views.Startup;
using Xamarin.Forms;

namespace Shared
{
    /// <summary>
    /// The first step of the app: shows the splash page, whose view model runs the start-up.
    /// </summary>
    public class ApplicationEntry
    {
        public void Start(Application application)
        {
            application.MainPage = new NavigationPage(new StartupSplashView());
        }
    }
}
