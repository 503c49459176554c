using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.ViewCells.Dashboards
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DashboardCarouselViewCell : Grid
	{
		/// <summary>
		/// Carousel tile. It is a view rather than a cell, so the pages can attach tap recognizers
		/// to it; its binding context is a DashboardViewCellModel or a DashboardTypeViewCellModel.
		/// </summary>
		public DashboardCarouselViewCell()
		{
			InitializeComponent();
		}
	}
}
