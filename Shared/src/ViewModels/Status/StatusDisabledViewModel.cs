/*
 * Polls the server every two seconds while the device is disabled, and restarts startup through
 * the splash view once the server reports it enabled. The constructor starts the async loop
 * without awaiting it.
 */
using Shared.Setup;
using Shared.Views;
using Shared.Views.Activation;
using Shared.Views.Startup;
using Shared.WebApi;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Shared.ViewModels.Status
{
    public class StatusDisabledViewModel : Base.BaseViewModel
    {
        public StatusDisabledViewModel(INavigation navigation) : base(navigation)
        {
            this.navigation = navigation;
            this.checkDisabledStatus();
        }

        private async void checkDisabledStatus()
        {
            while( true)
            {
                await Task.Delay(2000);

                // Without a supplier code no request is made and the loop keeps waiting; it exits
                // only when the status is neither locally set nor disabled.
                if(string.IsNullOrEmpty(this.settings.User.SupplierCode) == false)
                {
                    var api = new WebApiPing(this.settings);
                    var status = await api.CheckStatus(this.settings.User);

                    if (!status.LocallySet && !status.Disabled)
                    {
                        break;
                    }
                }
            }

            // The disabled flag is cleared and saved before the new splash view starts startup
            // again.
            Settings.Instance.IsDisabled = false;
            Settings.Instance.Save();
            Application.Current.MainPage = new StartupSplashView();
        }
    }
}
