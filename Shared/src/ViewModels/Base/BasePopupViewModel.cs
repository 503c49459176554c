/*
 * Base for view models shown as popups. NotifyPropertyChanged raises PropertyChanged when a
 * handler is attached. BackCommand calls the virtual BackCanExecute and BackMethod, so subclasses
 * can change how back works by overriding them. By default, back removes the top popup from
 * Rg.Plugins.Popup's navigation stack without animation. The wait-screen helpers hand off to
 * LoadingPage, and fileSystem is looked up from DependencyService on every read.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel;

using Xamarin.Forms;

using Shared.Setup;
using Shared.ServiceInterfaces;
using Shared.Commands;
using Shared.General;

namespace Shared.ViewModels.Base
{
    public class BasePopupViewModel : INotifyPropertyChanged
    {
        protected void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public TapCommand BackCommand { get; set; }

        /// <summary>
        /// Reads and writes go straight to Settings.Instance, so assigning here replaces the
        /// instance that all other code reading Settings.Instance sees.
        /// </summary>
        protected Shared.Setup.Settings settings { get { return Shared.Setup.Settings.Instance; } set { Shared.Setup.Settings.Instance = value; } }
        protected IFileSystem fileSystem { get { return DependencyService.Get<IFileSystem>(); } }

        public BasePopupViewModel()
        {
            BackCommand = new TapCommand(BackMethod, BackCanExecute, 1000);
        }

        public virtual bool BackCanExecute()
        {
            return true;
        }

        public virtual void BackMethod()
        {
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(false);
        }

        protected async Task ShowWaitScreen(string text)
        {
            await LoadingPage.Show(text);
        }

        protected async Task HideWaitScreen()
        {
            await LoadingPage.Hide();
        }
    }
}
