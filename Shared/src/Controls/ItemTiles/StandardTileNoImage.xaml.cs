/*
 * Defines an AbsoluteLayout whose content comes from its XAML markup, compiled at build time, with
 * no added logic.
 */
namespace Shared.Controls.ItemTiles
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StandardTileNoImage : AbsoluteLayout
    {
        public StandardTileNoImage()
        {
            // Builds the children declared in the XAML; without this call the layout stays empty.
            InitializeComponent();
        }
    }
}
