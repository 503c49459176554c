using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.ViewCells.Customers
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerViewCell : ViewCell
	{
		/// <summary>
		/// Plain customer row of height 88. Its binding context must be a CustomerViewCellModel.
		/// </summary>
		public CustomerViewCell()
		{
			InitializeComponent();
		}
	}
}
