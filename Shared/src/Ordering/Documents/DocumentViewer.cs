/*
 * Prepares a document named by a path or URL for display. A name ending in .pdf is copied or
 * downloaded to a local file and opened as a stream; any other non-empty name becomes an image
 * source. The constructor picks the loader from IsPDF and IsImage, which both build on IsVisible.
 * An image Source is set before the constructor returns, while the PDF Stream is filled later and
 * OnLoadComplete is raised once that attempt ends.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

using Xamarin.Forms;

using Shared.ServiceInterfaces;

namespace Shared.Ordering.Documents
{
    #region DocumentViewer

    public class DocumentViewer : INotifyPropertyChanged
    {
        private string url;

        private System.IO.Stream stream;
        private Xamarin.Forms.ImageSource source;

        #region Events

        /// <summary>
        /// Raised only by the PDF loader, with null event args, whether or not a stream was
        /// obtained; image loading never raises it, so image callers should read Source directly.
        /// </summary>
        public event EventHandler OnLoadComplete;

        #endregion

        public DocumentViewer(string url)
        {
            this.url = url;

            // An empty or null url matches neither branch, so Stream and Source stay null.
            if (IsPDF)
            {
                loadPDF();
            }
            else if (IsImage)
            {
                // use the base image
                loadImage();
            }
        }

        #region Properties (Public)

        public bool IsVisible
        {
            get
            {
                if (string.IsNullOrEmpty(url))
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsPDF
        {
            get
            {
                if (!IsVisible)
                {
                    return false;
                }

                // The test ignores case, so "Report.PDF" counts as a PDF, but "a.pdf?x=1" does
                // not.
                if (url.ToLower().EndsWith(".pdf"))
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsImage
        {
            get
            {
                if (!IsVisible)
                {
                    return false;
                }

                return !IsPDF;
            }
        }

        #endregion

        #region Properties (Public Loaded Content)

        public System.IO.Stream Stream => stream;
        public Xamarin.Forms.ImageSource Source => source;
        #endregion

        #region Properties (Private Interface)

        IFileSystem FileSystem => DependencyService.Get<IFileSystem>();
        IDownloader Downloader => DependencyService.Get<IDownloader>();

        #endregion

        #region Loaders

        // Loading an image just presents the image itself.
        private void loadImage()
        {
            // Any url containing "http" anywhere, https included, is loaded from a URI; everything
            // else is loaded as a file path.
            if (url.Contains("http"))
            {
                // from uri
                source = Xamarin.Forms.ImageSource.FromUri(new System.Uri(url));
            }
            else
            {
                // from a file
                source = Xamarin.Forms.ImageSource.FromFile(url);
            }
        }

        // Loading a PDF requires that the PDF be available on the local file system.
        private async void loadPDF()
        {
            // This method is async void and is called from the constructor, so this first await
            // hands control back and lets the constructor return. The caller can then attach
            // OnLoadComplete before it is raised; without the await, the local-file path would run
            // to the end synchronously.
            await Task.Delay(100);
            string pdfUrl = url;
            string file = "";

            // Both branches write to the same fixed local.pdf under the file system's path and
            // delete any earlier copy first, so each new PDF viewer replaces the file of the one
            // before.
            if (!pdfUrl.Contains("http"))
            {
                // from a file
                file = DependencyService.Get<IFileSystem>().Path + "/local.pdf";

                if (FileSystem.FileExists(file))
                {
                    FileSystem.Delete(file);
                }

                try
                {
                    // A "{local}" placeholder in the url becomes the file system's path. A failed
                    // copy is swallowed and leaves no file, so Stream stays null.
                    FileSystem.Copy(pdfUrl.Replace("{local}",
                        DependencyService.Get<IFileSystem>()
                            .Path),
                        file);
                }
                catch
                {
                    // file does not exist
                    // do nothing
                }
            }
            else
            {
                // from uri
                await Task.Delay(100);

                file = DependencyService.Get<IFileSystem>().Path + "/local.pdf";

                if (FileSystem.FileExists(file))
                {
                    FileSystem.Delete(file);
                }

                try
                {
                    Downloader.Download(pdfUrl, file);
                }
                catch (Exception)
                {
                    // file already exists? really though, this should never happen as 
                    // we remove the file above
                }
                await Task.Delay(100);
            }

            if (FileSystem.FileExists(file))
            {
                stream = FileSystem.GetStream(file);
            }

            // invoke the on-load event handler
            OnLoadComplete?.Invoke(this, null);
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
    }

    #endregion
}
