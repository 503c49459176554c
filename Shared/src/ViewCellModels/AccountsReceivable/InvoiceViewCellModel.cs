using System.ComponentModel;
using Xamarin.Forms;

using Shared.Commands;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers;

namespace Shared.ViewCellModels.AccountsReceivable
{
	/// <summary>
	/// Row model for one invoice of an AR document. Selected is stored on the invoice itself, so
	/// the payment split reads it from there.
	/// </summary>
	public class InvoiceViewCellModel : INotifyPropertyChanged
	{
		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Properties

		private AR ar;

		public Payment Payment { get; private set; }

		public string NumberDisplay { get { return Payment.NumberDisplay; } }
		public string Date { get { return Payment.Date; } }
		public string Description { get { return Payment.Description; } }

		/// <summary>
		/// Amounts show with two decimals, e.g. 12.5 as "12.50".
		/// </summary>
		public string Total { get { return Payment.Total.ToString("F2"); } }
		public string Paid { get { return Payment.Paid.ToString("F2"); } }
		public string Unpaid { get { return (Payment.Total - Payment.Paid).ToString("F2"); } }
		public bool HasPayment { get { return Payment.Paid > 0; } }

		/// <summary>
		/// Invoices of a sent AR can no longer be changed.
		/// </summary>
		public bool IsEditable { get { return !ar.Sent; } }

		public bool Selected
		{
			get { return Payment.Selected; }
			set
			{
				Payment.Selected = value;
				NotifyPropertyChanged(nameof(Selected));
				NotifyPropertyChanged(nameof(CheckboxImage));
			}
		}

		public ImageSource CheckboxImage
		{
			get { return ImageSource.FromResource("Shared.Resources.Images." + (Selected ? "circle_done" : "circle_empty") + ".png"); }
		}

		public TapCommand CheckboxTappedCommand { get; set; }

		#endregion

		#region Methods

		public InvoiceViewCellModel(AR ar, Payment payment)
		{
			this.ar = ar;
			Payment = payment;
		}

		public void NotifyPropertyChanged(string property = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
		}

		#endregion
	}
}
