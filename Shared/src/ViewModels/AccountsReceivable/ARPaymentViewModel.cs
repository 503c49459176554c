/*
 * Drives the screen where the cash amount, check amount and check number collected for an AR
 * header are entered. The constructor takes a snapshot of the header: Total is the sum already
 * applied to invoices, Paid is the current cash plus check, and Balance is their difference, while
 * the entry fields start from the header's values. Edits stay in this view model's strings, and
 * textChangedMethod and fieldFocusedMethod keep Paid and Balance current. The header is written
 * and saved only in doneMethod, which then calls OnDone and pops the page. The CLEAR ALL slideout
 * action empties the three entry fields without touching the header.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Shared.ViewModels.Base;

namespace Shared.ViewModels.AccountsReceivable
{
    using Commands;
    using Controls.Panels;
    using Shared.Ordering.Auxiliary;
    using Shared.Ordering.Containers;
    using Shared.Ordering.Elements;
    using Shared.Ordering.Headers;
    using System;
    using System.Threading.Tasks;
    using Header = Shared.Ordering.Headers.AR;

    public class ARPaymentViewModel : BaseViewModel
    {
        public Shared.Delegates.Delegates.OnDoneDelegate OnDone;

        private Header ar;
        private ParameterReader parameterReader;

        /// <summary>
        /// Shared by both amount setters. While either one is formatting, any further set of either
        /// amount is ignored, so a value written back during the change notification does not
        /// trigger formatting again.
        /// </summary>
        private bool formatting;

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

        public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
        {
            get
            {
                ObservableCollection<HamburgerMenuItem> menuItems = new ObservableCollection<HamburgerMenuItem>();

                menuItems.Add(new HamburgerMenuItem("HOME", ""));
                menuItems.Add(new HamburgerMenuItem("", ""));
                menuItems.Add(new HamburgerMenuItem("CLEAR ALL", ""));
                menuItems.Add(new HamburgerMenuItem("", ""));

                menuItems.Add(new HamburgerMenuItem("USER SETUP", ""));
                menuItems.Add(new HamburgerMenuItem("HELP", ""));
                menuItems.Add(new HamburgerMenuItem("REPORT A PROBLEM", ""));

                if (ar != null)
                {
                    menuItems.Add(new HamburgerMenuItem("", ""));
                    menuItems.Add(new HamburgerMenuItem("HRID: " + ar.HumanRedableId, ""));
                }

                return menuItems;
            }
        }

        private string cashAmount = "";
        public string CashAmount
        {
            get
            {
                return cashAmount;
            }

            set
            {
                if (!formatting)
                {
                    formatting = true;
                    
                    // Input is normalized by the price formatter before it is stored and
                    // announced.
                    string _cashAmount = Helpers.Entry.EntryFormatters.AsPrice(value);

                    cashAmount = _cashAmount;
                    NotifyPropertyChanged("CashAmount");

                    formatting = false;
                }
            }
        }

        private string checkAmount = "";
        public string CheckAmount
        {
            get
            {
                return checkAmount;
            }

            set
            {
                if (!formatting)
                {
                    formatting = true;

                    string _checkAmount = Helpers.Entry.EntryFormatters.AsPrice(value);

                    checkAmount = _checkAmount;

                    NotifyPropertyChanged("CheckAmount");
                    formatting = false;
                }
            }
        }

        private string checkNumber = "";
        public string CheckNumber
        {
            get
            {
                return checkNumber;
            }
            set
            {
                // Notifies only when the check number actually changes.
                if(checkNumber != value)
                {
                    checkNumber = value;
                    NotifyPropertyChanged("CheckNumber");
                }
            }
        }

        /// <summary>
        /// These are plain properties, so changes to them reach the view only through the explicit
        /// NotifyPropertyChanged calls in the methods below.
        /// </summary>
        public string Total { get; set; }
        public string Paid { get; set; }
        public string Balance { get; set; }

        public string DoneText
        {
            get
            {
                return "DONE";
            }
        }

        public string TotalText
        {
            get
            {
                return "Total:";
            }
        }

        public double TotalRowHeight
        {
            get
            {
                // IsTotalVisible always returns true, so this always returns 40.
                if (IsTotalVisible)
                    return 40;
                else
                    return 10;
            }
        }

        public bool IsTotalVisible
        {
            get
            {
                return true;
            }
        }

        public bool IsBalanceVisible
        {
            get
            {
                return true;
            }
        }

        public Xamarin.Forms.Command TextChangedCommand { get; set; }
        public TapCommand DoneCommand { get; set; }

        public Xamarin.Forms.Command FieldFocusedCommand { get; set; }

        public ARPaymentViewModel(Xamarin.Forms.INavigation navigation, Header ar) : base(navigation)
        {
            this.ar = ar;
            this.parameterReader = new ParameterReader(ar.Parameters);

            // Total sums what has been applied across invoices, Paid is the money taken, and
            // Balance is Total minus Paid. Invoices paid 80 and 20 with cash 60 and check 30 give
            // 100.00, 90.00 and 10.00.
            Total = ar.All().Where(x => x.Paid != 0.0f).Sum(x => x.Paid).ToString("F2");
            Paid = (ar.Cash + ar.Check).ToString("F2");
            Balance = (Converters.Change.ToFloat(Total) - Converters.Change.ToFloat(Paid)).ToString("F2");

            // These go through the formatting setters, so the header's values are shown in price
            // format.
            CashAmount = ar.Cash.ToString("F2");
            CheckAmount = ar.Check.ToString("F2");
            CheckNumber = ar.CheckNumber;

            DoneCommand = new TapCommand(doneMethod, 1000);
            TextChangedCommand = new Xamarin.Forms.Command(textChangedMethod);
            FieldFocusedCommand = new Xamarin.Forms.Command(fieldFocusedMethod);
        }

        void fieldFocusedMethod()
        {
            float cashAmount = Converters.Change.ToFloat(CashAmount);
            float checkAmount = Converters.Change.ToFloat(CheckAmount);
            float newAmount = cashAmount + checkAmount;

            // Balance is recalculated from the current field contents whenever a field gains
            // focus. Total 100 with 60 cash and 25 check gives 15.00.
            Balance = (Converters.Change.ToFloat(Total) - newAmount).ToString("F2");

            NotifyPropertyChanged("Balance");
        }

        void textChangedMethod(object obj)
        {
            float cashAmount = Converters.Change.ToFloat(CashAmount);
            float checkAmount = Converters.Change.ToFloat(CheckAmount);
            float newAmount = cashAmount + checkAmount;
            
            // Typing updates Paid immediately. Balance is announced here, but its value is
            // computed only in fieldFocusedMethod.
            Paid = newAmount.ToString("F2");

            NotifyPropertyChanged("Paid");

            NotifyPropertyChanged("Balance");
        }

        private void doneMethod()
        {
            // A positive check amount requires a check number; otherwise the alert is shown and
            // nothing is saved.
            if (Converters.Change.ToFloat(CheckAmount) > 0 && string.IsNullOrEmpty(CheckNumber))
            {
                DisplayAlert("Check Number Required", "When paying by check, you must enter a check number.", "Okay");
                return;
            }

            // Only here do the entries reach the header. The header is saved before OnDone lets
            // the menu refresh and the page is popped.
            ar.Cash = Converters.Change.ToFloat(CashAmount);
            ar.Check = Converters.Change.ToFloat(CheckAmount);
            ar.CheckNumber = CheckNumber;
            ar.Save(true);

            OnDone?.Invoke(null);
            navigation.PopAsync(false);
        }

        public override void BackMethod()
        {
            base.BackMethod();
        }

        public override async System.Threading.Tasks.Task SlideoutAction(object obj)
        {
            // The comparison ignores case. Clearing resets only the entry strings, so the header
            // keeps its stored values unless Done is pressed afterwards.
            if (obj?.ToString()?.ToLower() == "clear all")
            {
                CashAmount = "";
                CheckAmount = "";
                CheckNumber = "";
            }
            else
            {
                base.SlideoutAction(obj);
            }
        }
    }
}
