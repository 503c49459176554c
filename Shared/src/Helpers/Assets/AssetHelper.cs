/*
 * Downloads every configured asset into the device's file storage and records each local file name
 * on its asset. It runs only when the asset list has entries: a loading page is shown first, and
 * it is hidden after the settings, now holding those names, are saved.
 */
using System;
using System.Threading.Tasks;
using Shared.Setup;
using Shared.Setup.Config.Properties;
using Shared.ServiceInterfaces;
using Xamarin.Forms;
using System.IO;
using Shared.General;

namespace Shared.Helpers.Assets
{
    public class AssetHelper
    {
        Settings settings;

        public AssetHelper(Settings settings)
        {
            this.settings = settings;
        }

        public async Task Download()
        {
            var fileSystem = DependencyService.Get<IFileSystem>();

            if (settings.Configuration.Assets.Count > 0)
            {
                await LoadingPage.Show("retrieving assets...");
                await Task.Delay(1000);

                foreach (Asset asset in settings.Configuration.Assets)
                {
                    string url = asset.Value;
                    // Path.GetFileName keeps only the text after the last slash, so a value ending
                    // in /img/logo.png is stored as logo.png; two assets with the same last
                    // segment share one local file.
                    string filename = Path.GetFileName(url);
                    string localPath = fileSystem.Path + "/" + filename;

                    asset.FileName = filename;

                    if (fileSystem.FileExists(localPath))
                    {
                        fileSystem.Delete(localPath);
                    }

                    try
                    {
                        // A failing download is caught so the loop moves on, and the file name set
                        // above is still saved.
                        DependencyService.Get<IDownloader>().Download(url, localPath);
                    }
                    catch (Exception) { }
                }

                
                settings.Save();
                await LoadingPage.Hide();
            }
        }
    }
}
