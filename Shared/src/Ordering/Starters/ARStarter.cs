using System.Threading.Tasks;
using Shared.Ordering.Headers;
using Shared.Setup;
using Shared.Views.AccountsReceivable;
using Xamarin.Forms;

namespace Shared.Ordering.Starters
{
    /// <summary>
    /// Opens an AR on its menu screen; like SurveyStarter it makes no connection check and no
    /// server call.
    /// </summary>
    public class ARStarter
    {
        protected INavigation navigation;
        protected AR ar;
        protected Settings settings;

        public ARStarter(INavigation navigation, Settings settings, AR ar)
        {
            this.navigation = navigation;
            this.ar = ar;
            this.settings = settings;
        }

        /// <summary>
        /// async void, so callers cannot await the navigation or see its exceptions.
        /// </summary>
        public virtual async void Start()
        {
            await ShowARView();
        }

        public async Task ShowARView()
        {
            var view = new ARMenuView(ar);
            await navigation.PushAsync(view, false);
        }
    }
}
