using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.ViewCells.Customers
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerMetaViewCell : ViewCell
	{
		/// <summary>
		/// Selectable customer row of a customer instruction. Its binding context must be a
		/// CustomerMetaViewCellModel.
		/// </summary>
		public CustomerMetaViewCell()
		{
			InitializeComponent();
		}
	}
}
