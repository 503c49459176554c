using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.ViewCells.AccountsReceivable
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ARInvoicePaymentViewCell : ViewCell
	{
		/// <summary>
		/// Invoice row whose tap opens the invoice for payment. Its binding context must be an
		/// InvoiceViewCellModel.
		/// </summary>
		public ARInvoicePaymentViewCell()
		{
			InitializeComponent();
		}
	}
}
