using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.ViewCells.AccountsReceivable
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ARInvoiceSelectViewCell : ViewCell
	{
		/// <summary>
		/// Invoice row with a checkbox that selects the invoice for payment. Its binding context
		/// must be an InvoiceViewCellModel.
		/// </summary>
		public ARInvoiceSelectViewCell()
		{
			InitializeComponent();
		}
	}
}
