using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.ViewCells.CheckIn
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CheckInFilterViewCell : ViewCell
	{
		/// <summary>
		/// Package row showing its check-in progress. Its binding context must be a
		/// CheckInFilterViewCellModel.
		/// </summary>
		public CheckInFilterViewCell()
		{
			InitializeComponent();
		}
	}
}
