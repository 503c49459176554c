using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.Controls.ItemTiles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ParTile : AbsoluteLayout
	{
		/// <summary>
		/// Tile of a par order line: par, on hand and order quantity, each with plus and minus. Layout and bindings live in the XAML; needs the matching item view model as
		/// BindingContext.
		/// </summary>
		public ParTile()
		{
			InitializeComponent();
		}
	}
}
