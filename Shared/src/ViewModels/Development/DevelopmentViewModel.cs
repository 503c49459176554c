/*
 * A page view model that adds nothing beyond passing navigation to its base.
 */
using Xamarin.Forms;

namespace Shared.ViewModels.Development
{
    public class DevelopmentViewModel : Base.BaseViewModel
    {
        public DevelopmentViewModel(INavigation navigation) : base(navigation)
        {
        }
    }
}
