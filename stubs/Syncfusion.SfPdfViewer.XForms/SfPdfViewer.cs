// Stand-in for Syncfusion SfPdfViewer (not served here): a View that holds the PDF stream and the viewer settings the app sets; it renders nothing, so no link is ever clicked.
using System;
using System.IO;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public enum PageViewMode { Continuous }

    public class Toolbar
    {
        public bool Enabled { get; set; } = true;
    }

    public class HyperlinkClickedEventArgs : EventArgs
    {
        public string Uri { get; }
        public bool Handled { get; set; }
    }

    public class SfPdfViewer : View
    {
        public static readonly BindableProperty InputFileStreamProperty = BindableProperty.Create(nameof(InputFileStream), typeof(Stream), typeof(SfPdfViewer));

        public Stream InputFileStream { get => (Stream)GetValue(InputFileStreamProperty); set => SetValue(InputFileStreamProperty, value); }
        public bool PreserveSignaturePadOrientation { get; set; }
        public bool BookmarkPaneVisible { get; set; } = true;
        public PageViewMode PageViewMode { get; set; }
        public int ViewMode { get; set; }
        public float ZoomPercentage { get; set; } = 100;
        public float MaximumZoomPercentage { get; set; } = 400;
        public Toolbar Toolbar { get; } = new Toolbar();

#pragma warning disable CS0067
        public event EventHandler<HyperlinkClickedEventArgs> HyperlinkClicked;
#pragma warning restore CS0067
    }
}

namespace Syncfusion.SfPdfViewer.XForms.Internal
{
    public class TouchInteractionEventArgs : EventArgs { }
}
