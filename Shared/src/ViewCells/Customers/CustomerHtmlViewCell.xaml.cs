using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.ViewCells.Customers
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerHtmlViewCell : ViewCell
	{
		/// <summary>
		/// Customer row drawn from the customer's HTML display text. Its binding context must be a
		/// CustomerViewCellModel.
		/// </summary>
		public CustomerHtmlViewCell()
		{
			InitializeComponent();
		}
	}
}
