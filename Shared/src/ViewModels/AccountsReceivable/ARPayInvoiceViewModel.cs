/*
 * Drives the screen that applies part of the header's collected cash and check money to one
 * invoice. Invoice fields are read straight from the Payment object, while the amount being typed
 * lives in the Paid string. applyMethod writes that amount to the payment, saves it, pops the page
 * and then calls OnDone. On each edit, textChangedMethod caps the entry at Remainder when the
 * ARRestrictInvoicePayment parameter is set; otherwise it updates Unpaid.
 */
using Shared.ViewModels.Base;

namespace Shared.ViewModels.AccountsReceivable
{
    using Commands;
    using Shared.Ordering.Auxiliary;
    using Shared.Ordering.Containers;
    using Shared.Ordering.Elements;
    using Shared.Ordering.Headers;
    using System.Linq;
    using Header = Shared.Ordering.Headers.AR;

    public class ARPayInvoiceViewModel : BaseViewModel
    {
        public Shared.Delegates.Delegates.OnDoneDelegate OnDone;

        private Header ar;
        private Payment payment;
        private ParameterReader parameterReader;

        public override string PrimaryHeaderDisplayString
        {
            get
            {
                if (ar.Customers.Count > 0)
                    return ar.Customers[0].DisplayName;
                else
                    return base.PrimaryHeaderDisplayString;
            }
        }

        public override string SecondaryHeaderDisplayString
        {
            get
            {
                return "AR PAYMENT ENTRY";
            }
        }

        public string Number
        {
            get
            {
                return payment.Number;
            }
        }

        public string NumberDisplay
        {
            get
            {
                return payment.NumberDisplay;
            }
        }

        public string Date
        {
            get
            {
                return payment.Date;
            }
        }

        public float Amount
        {
            get
            {
                return payment.Total;
            }
        }

        public string Description
        {
            get
            {
                return payment.Description;
            }
        }

        public string Total
        {
            get
            {
                return payment.Total.ToString("F2");
            }
        }

        public string Remainder
        {
            get
            {
                // Remainder is the collected money not yet applied to other invoices: cash plus
                // check, minus the Paid of every entry whose Number differs from this one. Cash
                // 100 and check 50 with 120 applied elsewhere gives 30.00. This invoice's own
                // earlier amount is excluded so that re-editing it is not counted twice.
                float total = ar.Cash + ar.Check;
                float paid = ar.All().FindAll(x => x.Number != payment.Number).Sum(e => e.Paid);

                return (total - paid).ToString("F2");
            }
        }

        private string paid = "";
        public string Paid
        {
            get
            {
                return paid;
            }

            set
            {
                // Every assignment passes through the price formatter, including the capped value
                // and the full value set by the methods below.
                string _paid = Helpers.Entry.EntryFormatters.AsPrice(value);

                paid = _paid;
                NotifyPropertyChanged("Paid");
            }
        }

        private string unpaid = "";
        public string Unpaid
        {
            get
            {
                return unpaid;
            }
            set
            {
                if(unpaid != value)
                {
                    unpaid = value;
                    NotifyPropertyChanged("Unpaid");
                }
            }
        }

        public TapCommand ApplyCommand { get; set; }
        public TapCommand FullCommand { get; set; }
        public Xamarin.Forms.Command TextChangedCommand { get; set; }

        public ARPayInvoiceViewModel(Xamarin.Forms.INavigation navigation, Header ar, Payment payment) : base(navigation)
        {
            this.ar = ar;
            this.payment = payment;
            this.parameterReader = new ParameterReader(ar.Parameters);

            ApplyCommand = new TapCommand(applyMethod, 1000);
            FullCommand = new TapCommand(fullMethod, 1000);
            TextChangedCommand = new Xamarin.Forms.Command(textChangedMethod);
        }

        private void textChangedMethod(object obj)
        {
            float paid = Converters.Change.ToFloat(Paid);
            float amount = Converters.Change.ToFloat(Amount);
            float remainder = Converters.Change.ToFloat(Remainder);
            
            // With the restriction on, an entry above Remainder is replaced by Remainder and the
            // method returns, leaving Unpaid unchanged. For example, typing 50 with 30.00
            // remaining sets Paid to 30.00.
            if (parameterReader.ARRestrictInvoicePayment && paid > remainder)
            {
                Paid = remainder.ToString("F2");
                return;
            }

            // Unpaid is the invoice amount minus the entry, so an amount of 75 with 30 paid gives
            // 45.00.
            Unpaid = (amount - paid).ToString("F2");

            NotifyPropertyChanged("Paid");
            NotifyPropertyChanged("Remaining");
        }

        private void fullMethod()
        {
            // This setter does not check the restriction; the cap is applied only in
            // textChangedMethod.
            Paid = Amount.ToString("F2");
        }

        private void applyMethod()
        {
            // The entered text is converted to a number and saved on the payment before the page
            // is popped and OnDone lets the caller refresh.
            payment.Paid = Converters.Change.ToFloat(Paid);
            payment.Save(true);

            navigation.PopAsync(false);
            OnDone?.Invoke(null);
        }
    }
}
