/*
 * Shows a PDF instruction. On the first appearance, load resolves the source from the
 * instruction's URL or parameter. A local file is copied, and a remote one is downloaded into a
 * per-header temp folder. The file is then exposed as DocumentStream for the view to render. Back
 * and Okay are ignored while loading; after that, Okay marks the instruction Viewed, saves the
 * header and finishes through the base.
 */
using Shared.Ordering.Auxiliary;
using Shared.ServiceInterfaces;
using Shared.ViewModels.Instructions.Base;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Path = System.IO.Path;

namespace Shared.ViewModels.Instructions
{
    public class InstructionPDFViewModel : BaseInstructionViewModel
    {
        private Stream documentStream;
        private Grid pdfGrid;
        /// <summary>
        /// True while load runs. It blocks backMethod and okayMethod so the page cannot be left
        /// mid-load.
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

        private IFileSystem FileSystem => DependencyService.Get<IFileSystem>();
        private IDownloader Downloader => DependencyService.Get<IDownloader>();

        public InstructionPDFViewModel(INavigation navigation, Shared.Ordering.Headers.Base.Header header, Instruction instruction, Grid pdfGrid, bool keepAliveOnDone)
            : base(header, instruction, navigation)
        {
            KeepAliveOnDone = keepAliveOnDone;
            this.pdfGrid = pdfGrid;
        }

        public override void ViewAppearing(bool firstApperance)
        {
            if (firstApperance)
            {
                load();
            }
            base.ViewAppearing(firstApperance);
        }
        private async void load()
        {
            // Devices reporting an SDK below 21 skip loading entirely, and isLoading stays false.
            if (DependencyService.Get<IDevice>().SDK < 21) return; //Prevent crashes on Android < 21

            isLoading = true;
            string pdfUrl = "";
            if (instruction.InstructionParameter != null)
            {
                pdfUrl = instruction.InstructionParameter.Url;
            }

            // The instruction's Parameter is the fallback when the parameter object or its Url is
            // missing or empty.
            if (string.IsNullOrEmpty(pdfUrl))
            {
                pdfUrl = instruction.Parameter;
            }

            string local_file = "";

            // A source without "http" is treated as a local path. "{local}" is replaced by the app
            // folder, so "{local}/docs/a.pdf" becomes "<app folder>/docs/a.pdf", which is then
            // copied to local.pdf. A failed copy is caught here and reported by the existence
            // check below.
            if (!pdfUrl.Contains("http"))
            {
                local_file = FileSystem.Path + "/local.pdf";
                if (FileSystem.FileExists(local_file))
                    FileSystem.Delete(local_file);
                try
                {
                    FileSystem.Copy(pdfUrl.Replace("{local}", FileSystem.Path), local_file);
                }
                catch { }
            }
            else
            {
                await Task.Delay(100);

                string file = Path.GetFileName(pdfUrl);
                // Downloads are cached by file name under the header key, so viewing the same URL
                // again skips the download.
                string temp_folder = FileSystem.Path + "/temp/" + header.Key;
                FileSystem.CreateFolder(temp_folder);
                local_file = temp_folder + "/" + file;

                if (!FileSystem.FileExists(local_file))
                {
                    try
                    {
                        await ShowWaitScreen("First time loading this PDF, please wait...");
                        await Task.Delay(100);

                        Downloader.Download(pdfUrl, local_file);
                    }
                    catch (Exception)
                    {
                    }
                }
                await Task.Delay(100);
            }

            // Both branches meet here. If the file is still missing after the copy or download,
            // the failure alert is shown and loading stops.
            if (!FileSystem.FileExists(local_file))
            {
                await HideWaitScreen();
                isLoading = false;
                await DisplayAlert("Failed to Load", "Sorry, but we were unable to retrieve the PDF file.  Please try again later.", "Okay");
                return;
            }

            await ShowWaitScreen("Preparing to display PDF...");
            await Task.Delay(500);

            DocumentStream = this.fileSystem.GetStream(local_file);
            isLoading = false;
            await HideWaitScreen();
        }

        protected override void backMethod()
        {
            if (isLoading) return;
            base.backMethod();
        }


        protected override void okayMethod()
        {
            if (isLoading) return;

            instruction.Value = "Viewed";
            header.Save();

            base.okayMethod();
        }
    }
}
