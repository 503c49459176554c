/*
 * Backs compiled XAML markup with an AbsoluteLayout subclass whose constructor only loads that
 * markup.
 */
using Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.Controls.ItemTiles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StandardTile : AbsoluteLayout
	{
		public StandardTile()
		{
			// Builds the children declared in the XAML; without it the layout stays empty.
			InitializeComponent();
		}
	}
}
