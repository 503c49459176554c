/*
 * Code-behind for an AbsoluteLayout tile whose XAML is compiled ahead of runtime.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.Controls.ItemTiles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarouselTile : AbsoluteLayout
    {
        public CarouselTile()
        {
            // Builds the child elements declared in the tile's XAML markup.
            InitializeComponent();
        }
    }
}
