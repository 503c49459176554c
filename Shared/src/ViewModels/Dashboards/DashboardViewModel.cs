/*
 * Starts header creation once the dashboard appears. It loads the headers into HeaderContainer,
 * waits one second, then polls until the navigation stack holds a page. Next it creates a
 * HeaderCreator with a new architect and the headerCreated callback and advances it.
 */
using Xamarin.Forms;
using System.Linq;
using System.Threading.Tasks;
using Shared.Ordering.Containers;
using Shared.Ordering.Headers.Architects;
using Shared.Ordering.Headers.Base;
using Shared.ViewModels.Base;

namespace Shared.ViewModels.Dashboards
{
    public class DashboardViewModel : BaseViewModel
    {
        #region Models

        #endregion Models
        public DashboardViewModel(INavigation navigation) : base(navigation)
        {
        }

        public override async void ViewAppearing(bool firstAppearance)
        {
            base.ViewAppearing(firstAppearance);

            HeaderContainer.Populate(settings);
            // This is the first header that is neither deleted nor sent, or null if there is none.
            // Populate must run first so All reflects the current settings.
            var ordering = HeaderContainer.All.FirstOrDefault(x => !x.Deleted && !x.Sent);

            await Task.Delay(1000);

            // The check runs every 100 ms and has no limit, so proceed runs only once a page is on
            // the stack.
            while (navigation.NavigationStack.Count == 0)
            {
                await Task.Delay(100);
            }

            proceed();
        }

        void proceed()
        {
            var architect = new HeaderArchitect();
            var creator = new Shared.Ordering.Creators.HeaderCreator(navigation, settings, architect, headerCreated);

            creator.Next();
        }

        void headerCreated(Header header)
        {
        }


    }
}
