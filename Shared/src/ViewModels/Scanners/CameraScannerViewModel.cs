/*
 * Backs a camera scanner popup: it exposes a configuration tap command and passes the back action
 * to whatever close handler the owner has assigned.
 */
using Xamarin.Forms;
using Shared.Commands;
using Shared.ViewModels.Base;

namespace Shared.ViewModels.Scanners
{
    public class CameraScannerViewModel : BasePopupViewModel
    {
        public delegate void OnCloseRequestedHandler();
        public OnCloseRequestedHandler OnCloseRequested;

        public delegate void OnShowingConfigHandler();
        public OnShowingConfigHandler OnShowingConfig;
        public TapCommand ConfigCommand { get; set; }

        public CameraScannerViewModel() 
        {
            ConfigCommand = new TapCommand(configMethod, 1000);
        }
        
        private void configMethod()
        {
        }
        
        public override void BackMethod()
        {
            // Nothing happens here unless the owner has set OnCloseRequested.
            OnCloseRequested?.Invoke();
        }
    }
}
