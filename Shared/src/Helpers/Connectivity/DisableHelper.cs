/*
 * Puts the device into a disabled state: the flag is saved in the shared Settings instance, the
 * local Offline folder and its files are deleted, and the main page is replaced by the disabled
 * status view.
 */
using Shared.General;
using Shared.ServiceInterfaces;
using Shared.Setup;
using Shared.Views.Status;
using Xamarin.Forms;

namespace Shared.Helpers.Connectivity
{
    public class DisableHelper
    {

        IFileSystem FileSystem
        {
            get
            {
                return DependencyService.Get<IFileSystem>();
            }
        }

        public bool IsDisabled
        {
            get
            {
                // With no settings loaded, the device counts as enabled.
                if(Settings.Instance == null)
                {
                    return false;
                }
                return Settings.Instance.IsDisabled;
            }
        }

        public void DisableDevice()
        {
            // The flag is saved before any file is touched, so the disabled state persists even if
            // the cleanup below throws.
            Settings.Instance.IsDisabled = true;
            Settings.Instance.Save();

            string offlinePath = FileSystem.Path + "/" + "Offline";

            foreach(string f in FileSystem.GetFiles(offlinePath))
            {
                FileSystem.Delete(f);
            }

            FileSystem.DeleteFolder(offlinePath);

            ShowDisabledScreen();
        }

        public void ShowDisabledScreen()
        {
            LoadingPage.Hide();

            StatusDisabledView page = new StatusDisabledView();
            Application.Current.MainPage = page;
        }
    }
}
