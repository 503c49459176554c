using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.ViewCells.Items
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CarouselViewCell : ViewCell
	{
		/// <summary>
		/// Full-width carousel row holding a CarouselTile. Its binding context must be an
		/// ItemViewCellModel.
		/// </summary>
		public CarouselViewCell()
		{
			InitializeComponent();
		}
	}
}
