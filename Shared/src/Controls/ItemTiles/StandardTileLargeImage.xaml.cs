/*
 * Code-behind for an AbsoluteLayout tile whose content is declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.Controls.ItemTiles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StandardTileLargeImage : AbsoluteLayout
    {
        public StandardTileLargeImage()
        {
            // Builds the child views from the XAML; without it the tile renders empty.
            InitializeComponent();
        }
    }
}
