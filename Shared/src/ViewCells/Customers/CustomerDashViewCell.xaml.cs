using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.ViewCells.Customers
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerDashViewCell : ViewCell
	{
		/// <summary>
		/// Customer tile for the dashboard home screen. Its binding context must be a
		/// CustomerViewCellModel.
		/// </summary>
		public CustomerDashViewCell()
		{
			InitializeComponent();
		}
	}
}
