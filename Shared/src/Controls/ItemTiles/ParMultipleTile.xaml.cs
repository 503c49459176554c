using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.Controls.ItemTiles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ParMultipleTile : AbsoluteLayout
	{
		/// <summary>
		/// Tile of a par order counted in two units: unit 2 and unit 1 on hand and the order quantity, each with plus and minus. Layout and bindings live in the XAML; needs the matching item view model as
		/// BindingContext.
		/// </summary>
		public ParMultipleTile()
		{
			InitializeComponent();
		}
	}
}
