/*
 * An invoice list in which each invoice's paid amount is entered on its own page rather than
 * allocated by selection. Tapping an invoice opens ARPayInvoiceView for that payment. When the
 * page finishes, the totals are recomputed by summing every invoice's Total and Paid as they
 * stand. A parameter can require confirmation before the overall payment is edited.
 */
using Shared.Controls.Panels;
using Shared.Delegates;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers;
using Shared.ViewCellModels.AccountsReceivable;
using Shared.Views.AccountsReceivable;
using System;
using Xamarin.Forms;

namespace Shared.ViewModels.AccountsReceivable
{
    public class OLD_ARPayInvoiceListViewModel : ARInvoiceListViewModel
    {
        /// <summary>
        /// Built from ar.Parameters. paymentMethod reads it to decide whether to ask for
        /// confirmation.
        /// </summary>
        ParameterReader parameterReader;

        public override string EditPaymentText
        {
            get
            {
                return "EDIT PAYMENT";
            }
        }


        public OLD_ARPayInvoiceListViewModel(INavigation navigation, AR ar) : base(navigation, ar)
        {
            parameterReader = new ParameterReader(ar.Parameters);
        }

        /// <summary>
        /// Reads each invoice's Paid as entered and ignores selection. Difference here is applied
        /// minus tendered: tendering 100 and applying 120 shows "20.00", and applying 80 shows
        /// "-20.00". partial is cleared and not set again, so no partial line is reported.
        /// </summary>
        protected override void applyPaymentsToInvoices()
        {
            float amt = ar.Cash + ar.Check;
            float total = 0;
            float applied = 0;
            float difference = amt;

            partial = null;

            foreach (InvoiceViewCellModel m in Invoices)
            {
                Payment p = m.Payment;

                total += p.Total;
                applied += p.Paid;
                m.NotifyPropertyChanged(null);
            }

            ar.Total = total;
            ar.Applied = applied;

            difference = applied - amt;

            TotalAmount = total.ToString("F2");
            TotalPaid = amt.ToString("F2");
            TotalApplied = applied.ToString("F2");
            TotalDifference = difference.ToString("F2");
            NotifyPropertyChanged(nameof(TotalAmount));
            NotifyPropertyChanged(nameof(TotalPaid));
            NotifyPropertyChanged(nameof(TotalApplied));
            NotifyPropertyChanged(nameof(TotalDifference));
            NotifyPropertyChanged(nameof(HasPartialPayment));
            NotifyPropertyChanged(nameof(PartialPaymentInvoice));
            NotifyPropertyChanged(nameof(PartialUnpaidAmount));
        }

        protected override async void paymentMethod()
        {
            bool b = true;
            // When ARClearInvoicePaymentsOnEdit is off, the payment page opens without asking.
            // Answering "No" leaves the page closed.
            if (parameterReader.ARClearInvoicePaymentsOnEdit)
            {
                b = await DisplayAlert("Edit Payment?", "Are you sure you want to edit your payment?  All applied invoice amounts will be cleared.", "Yes", "No");
            }
            if (b)
            {
                base.paymentMethod();
            }
        }

        protected override void handleInvoiceTapped(InvoiceViewCellModel invoiceViewCellModel)
        {
            // Opens the per-invoice payment page instead of toggling selection. Totals are
            // refreshed when that page calls OnDone.
            var page = new ARPayInvoiceView(ar, invoiceViewCellModel.Payment);
            page.OnDone = OnPaymentComplete;
            navigation.PushAsync(page, false);
        }

        void OnPaymentComplete(object obj = null)
        {
            applyPaymentsToInvoices();
        }
    }
}
