using Shared.Customization;
using Shared.Ordering.Headers;
using Shared.Ordering.Starters;
using Shared.Setup;
using Xamarin.Forms;

namespace Shared.Creators.Headers
{
    /// <summary>
    /// Creates a survey the same way as an order, then opens it on the survey screen.
    /// </summary>
    public class SurveyCreator : OrderCreator
    {
        public SurveyCreator(INavigation navigation, Settings settings, Order order) : base(navigation, settings, order)
        {
        }

        protected override void start()
        {
            ICustomStarter customStarter = App.Customizer?.GetStarter(navigation, settings, order);
            if (customStarter != null)
            {
                customStarter.Start(true);
                return;
            }

            new SurveyStarter(navigation, settings, order).Start();
        }
    }
}
