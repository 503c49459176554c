using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.Controls.ItemTiles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ParPercentTile : AbsoluteLayout
	{
		/// <summary>
		/// Tile of a par-percent order line: par, on hand and the percent of par to order, each with plus and minus. Layout and bindings live in the XAML; needs the matching item view model as
		/// BindingContext.
		/// </summary>
		public ParPercentTile()
		{
			InitializeComponent();
		}
	}
}
