/*
 * Loads a PDF option's document into a stream the view binds to, and starts only on the page's
 * first appearance. A local path is copied to one fixed local.pdf in the app folder, replacing any
 * earlier copy. A URL is downloaded once into a temp folder for the order, and that copy is reused
 * on later visits. While loading, isLoading makes both back and confirm do nothing. If no file
 * exists at the end, an alert is shown and the stream stays unset.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.ServiceInterfaces;
using Shared.ViewModels.Options.Base;
using Xamarin.Forms;

namespace Shared.ViewModels.Options
{
    /// <summary>
    /// Shows a PDF from a local path or a URL, keeping a downloaded copy per order, and records
    /// "Viewed" on confirm.
    /// </summary>
    public class OptionPDFViewModel : BaseOptionViewModel
    {
        private Stream documentStream;
        /// <summary>
        /// Set only after the SDK check, so on older devices it stays false and the page can still
        /// close.
        /// </summary>
        private bool isLoading;

        public Stream DocumentStream
        {
            get => documentStream;
            set
            {
                documentStream = value;
                NotifyPropertyChanged(nameof(DocumentStream));
            }
        }

        public OptionPDFViewModel(INavigation navigation, Item item, Option option, Grid pdfGrid, bool keepAliveOnDone, bool isTileVisible)
            : base(navigation, item, option, keepAliveOnDone, isTileVisible)
        {
        }

        public override void ViewAppearing(bool firstApperance)
        {
            // load is async void, so base.ViewAppearing runs without waiting for the load to
            // finish.
            if (firstApperance)
                load();
            base.ViewAppearing(firstApperance);
        }

        private async void load()
        {
            // The viewer is removed on devices below SDK 21, so nothing is loaded there.
            if (DependencyService.Get<IDevice>().SDK < 21) return;

            isLoading = true;

            // The parameter URL wins; the raw Parameter string is the fallback.
            string pdfUrl = option.OptionParameter.Url;
            if (string.IsNullOrEmpty(pdfUrl))
                pdfUrl = option.Parameter;

            string localFile;

            // Anything without "http" is a local path, with "{local}" standing for the app folder.
            if (!pdfUrl.Contains("http"))
            {
                // Every local PDF uses this same path, so an earlier copy is deleted first; a
                // failed copy leaves no file, which the check below reports.
                localFile = fileSystem.Path + "/local.pdf";
                if (fileSystem.FileExists(localFile))
                    fileSystem.Delete(localFile);
                try
                {
                    fileSystem.Copy(pdfUrl.Replace("{local}", fileSystem.Path), localFile);
                }
                catch { }
            }
            else
            {
                string folder = fileSystem.Path + "/temp/" + item.Order.Key;
                fileSystem.CreateFolder(folder);
                // Named after the URL's last segment, so ".../docs/menu.pdf" becomes temp/<order
                // key>/menu.pdf.
                localFile = folder + "/" + System.IO.Path.GetFileName(pdfUrl);

                // An existing copy skips the wait screen and the download entirely.
                if (!fileSystem.FileExists(localFile))
                {
                    try
                    {
                        await ShowWaitScreen("First time loading this PDF, please wait...");
                        await Task.Delay(100);
                        DependencyService.Get<IDownloader>().Download(pdfUrl, localFile);
                    }
                    catch (Exception)
                    {
                    }
                }
                await Task.Delay(100);
            }

            // A failed copy or download ends here, with isLoading cleared before the alert.
            if (!fileSystem.FileExists(localFile))
            {
                await HideWaitScreen();
                isLoading = false;
                await DisplayAlert("Failed to Load", "Sorry, but we were unable to retrieve the PDF file.  Please try again later.", "Okay");
                return;
            }

            await ShowWaitScreen("Preparing to display PDF...");
            await Task.Delay(500);

            // Set through the property so the bound viewer is notified.
            DocumentStream = fileSystem.GetStream(localFile);
            isLoading = false;
            await HideWaitScreen();
        }

        public override void BackMethod()
        {
            if (isLoading) return;
            base.BackMethod();
        }

        protected override void okayMethod()
        {
            if (isLoading) return;

            option.Value = "Viewed";
            saveOption();
            base.okayMethod();
        }
    }
}
