/*
 * Shows an accounts-receivable record's invoices with running payment totals, and sends the user
 * to payment, per-invoice and instruction pages. The constructor wraps each Payment from ar.All()
 * in a cell model and copies the header details and shortcuts. It then calls
 * applyPaymentsToInvoices, which runs again whenever a child page reports done or the invoices are
 * cleared. That method sums invoice totals and applied amounts, writes them back onto ar and
 * republishes the formatted totals for binding. Once ar.Sent is true, editing and sending are
 * hidden, shortcuts are not offered and invoice taps are ignored.
 */
using AirServices.DTO.Responses;
using Shared.Commands;
using Shared.Controls.Panels;
using Shared.Delegates;
using Shared.Extensions;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Containers;
using Shared.Ordering.Elements;
using Shared.Ordering.Factories;
using Shared.Ordering.Headers;
using Shared.ServiceInterfaces;
using Shared.ViewCellModels.AccountsReceivable;
using Shared.ViewCells.AccountsReceivable;
using Shared.ViewModels.Base;
using Shared.Views.AccountsReceivable;
using Shared.Views.Instructions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using OnDoneDelegate = Shared.Delegates.Delegates.OnDoneDelegate;

namespace Shared.ViewModels.AccountsReceivable
{
    public class ARInvoiceListViewModel : BaseViewModel
    {
        /// <summary>
        /// BackMethod invokes this with null, so the page that opened this list can react once it
        /// is left.
        /// </summary>
        public OnDoneDelegate OnDone;
        /// <summary>
        /// Every page pushed from here receives this same record, and totals are recomputed from it
        /// after those pages report done.
        /// </summary>
        protected AR ar;
        private ParameterReader parameterReader;
        protected Payment partial;

        public override string PrimaryHeaderDisplayString
        {
            get
            {
                // Uses the first customer's display name when any customer is attached; with no
                // customers the base header text is kept.
                if (ar.Customers.Count > 0)
                {
                    return ar.Customers[0].DisplayName;
                }
                else
                {
                    return base.PrimaryHeaderDisplayString;
                }
            }
        }

        public override string SecondaryHeaderDisplayString {
            get {
                return "AR";
            }
        }

        public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems {
            get {
                // The list is rebuilt on each read, so raising a change for HamburgerMenuItems
                // refreshes it. The HRID entry, after a blank entry, is added only when ar is set.
                ObservableCollection<HamburgerMenuItem> items = new ObservableCollection<HamburgerMenuItem>();
                items.Add(new HamburgerMenuItem("HOME", ""));
                items.Add(new HamburgerMenuItem("", ""));
                items.Add(new HamburgerMenuItem("USER SETUP", ""));
                items.Add(new HamburgerMenuItem("HELP", ""));
                items.Add(new HamburgerMenuItem("REPORT A PROBLEM", ""));
                if (ar!=null) {
					items.Add(new HamburgerMenuItem("", ""));
					items.Add(new HamburgerMenuItem ("HRID: " + ar.HumanRedableId, ""));
				}
                return items;
            }
        }

        public bool HasRequirements {
            get {
                return ar.Incomplete;
            }
        }

        public bool HasWarning {
            get {
                return ar.Warnings;
            }
        }

        public virtual string EditPaymentText {
            get {
                return "ENTER PAYMENT";
            }
        }

        /// <summary>
        /// Payment entry is offered only while ar has not been sent; IsSendAllowed follows the same
        /// rule.
        /// </summary>
        public bool IsEditPaymentVisible {
            get {
                if (ar.Sent) {
                    return false;
                } else {
                    return true;
                }
            }
        }

        /// <summary>
        /// TotalAmount, TotalPaid, TotalApplied and TotalDifference are set by
        /// applyPaymentsToInvoices as two-decimal strings, and that method also raises their change
        /// notifications.
        /// </summary>
        public string TotalAmount {
            get;
            set;
        }

        public string TotalPaid {
            get;
            set;
        }

        public string TotalApplied {
            get;
            set;
        }

        public string TotalDifference {
            get;
            set;
        }

        public bool IsSendAllowed {
            get {
                if (ar.Sent) {
                    return false;
                } else {
                    return true;
                }
            }
        }

        public bool HasPartialPayment {
            get {
                if (partial != null) {
                    return true;
                } else {
                    return false;
                }
            }
        }

        public string PartialPaymentInvoice {
            get {
                if (partial != null) {
                    return "PARTIAL " + partial.Number;
                } else {
                    return "";
                }
            }
        }

        public string PartialUnpaidAmount {
            get {
                if (partial != null) {
                    return partial.Paid.ToString("F2");
                } else {
                    return "";
                }
            }
        }

        public ObservableCollection<Detail> HeaderDetails { get; set; } = new ObservableCollection<Detail>();

        public ObservableCollection<InvoiceViewCellModel> Invoices { get; set; } = new ObservableCollection<InvoiceViewCellModel>();

        public List<Shortcut> Shortcuts { get; set; } = new List<Shortcut>();

        /// <summary>
        /// A new template is returned on each read; subclasses override it to show a different cell
        /// for each invoice.
        /// </summary>
        public virtual DataTemplate InvoiceTemplate {
            get {
                return new DataTemplate(() => {
                    return new ARInvoicePaymentViewCell();
                });
            }
        }

        public TapCommand PaymentCommand { get; set; }

        public TapCommand ShortcutCommand { get; set; }

        /// <summary>
        /// ar must be non-null, because its details, payments and shortcuts are read here and
        /// totals are computed from it at the end.
        /// </summary>
        public ARInvoiceListViewModel(INavigation navigation, AR ar) : base(navigation) {
            this.ar = ar;

            parameterReader = new ParameterReader(ar.Parameters);

            HeaderDetails.AddRange(ar.Details);

            foreach (Payment invoice in ar.All()) {
                InvoiceViewCellModel model = new InvoiceViewCellModel(ar, invoice);
                // Every cell shares the same tap handler, which receives the cell model as its
                // parameter.
                model.CheckboxTappedCommand = new TapCommand(invoiceTappedMethod);
                this.Invoices.Add(model);
            }

            // A sent record offers no real shortcuts, only the blank padding added below.
            if (!ar.Sent) {
                foreach (Shortcut shortcut in ar.Shortcuts) {
                    this.Shortcuts.Add(shortcut);
                }
            }

            // Pads the list to at least three entries. For example, one shortcut from ar gets two
            // empty Shortcut objects added, and a sent record gets three; lists with three or more
            // entries are left as they are.
            while (Shortcuts.Count < 3) {
                this.Shortcuts.Add(new Shortcut());
            }

            this.PaymentCommand = new TapCommand(paymentMethod);
            this.ShortcutCommand = new TapCommand(shortcutMethod);

            // Runs last so that Invoices is already filled when the totals are summed.
            applyPaymentsToInvoices();
        }

        public async override System.Threading.Tasks.Task SlideoutAction(object obj) {
            // The tag is compared case-insensitively; a null argument becomes an empty tag and
            // falls through to the base handler.
            string tag = (obj?.ToString() ?? "").ToLower();

            if (tag == "clear all") {
                // Clearing sets Paid to zero and unselects every invoice before totals are
                // recomputed, so Applied drops to 0.00 and Difference equals Cash plus Check.
                foreach (InvoiceViewCellModel model in this.Invoices) {
                    model.Payment.Paid = 0;
                    model.Selected = false;
                }
                applyPaymentsToInvoices();
            } else if (tag.ToLower() == "payment") {
                paymentMethod();
            } else if (tag.ToLower() == "instructions") {
                InstructionView view = new InstructionView(ar);
                // When the instruction page finishes, these flags and the menu are re-raised so
                // that bindings read them from ar again.
                view.OnDone = new OnDoneDelegate(delegate (object _obj) {
                    NotifyPropertyChanged("HasRequirements");
                    NotifyPropertyChanged("HasWarning");
                    NotifyPropertyChanged("HamburgerMenuItems");
                });
                await navigation.PushAsync(view, false);
            } else {
                // Tags not handled here, such as home, go to the base view model.
                base.SlideoutAction(obj);
            }
        }

        public override void BackMethod() {
            base.BackMethod();

            OnDone?.Invoke(null);
        }

        protected virtual async void paymentMethod() {
            ARPaymentView view = new ARPaymentView(ar);
            // When the payment page reports done, totals are recomputed from ar.
            view.OnDone = new OnDoneDelegate(onPaymentDone);
            await navigation.PushAsync(view, false);
        }

        private void onPaymentDone(object obj) {
            applyPaymentsToInvoices();
        }

        protected virtual async void shortcutMethod(object obj) {
            // Null parameters are ignored; the action name is matched case-insensitively, and
            // unknown actions do nothing.
            if (obj == null) {
                return;
            }
            Shortcut shortcut = (obj as Shortcut);
            switch (shortcut.Action.ToLower()) {
                case "instructions": {
                        Shortcut.ShortcutParameter parameters = shortcut.ShortcutParameters;
                        // Without a named instruction, the shortcut opens the general instructions
                        // page through SlideoutAction.
                        if (parameters == null || string.IsNullOrEmpty(parameters.Instruction)) {
                            this.SlideoutAction("instructions");
                            break;
                        }
                        // Instruction keys are matched case-insensitively against the shortcut
                        // parameter; if nothing matches, the shortcut has no effect.
                        Instruction instruction = ar.Instructions.FirstOrDefault(x => x.Key.ToLower() == parameters.Instruction.ToLower());
                        if (instruction == null) {
                            break;
                        }
                        InstructionViewFactory factory = new InstructionViewFactory();
                        Views.Instructions.Interfaces.IInstructionView view = factory.Create(ar, instruction, false);

                        // The factory may return no view for this instruction, in which case
                        // nothing is pushed.
                        if (view == null) {
                            break;
                        }

                        view.OnDone = new OnDoneDelegate(delegate (object _obj) {
                            NotifyPropertyChanged("HasRequirements");
                            NotifyPropertyChanged("HasWarning");
                            NotifyPropertyChanged("HamburgerMenuItems");
                        });

                        await navigation.PushAsync(view.Page, false);
                        break;
                    }
                case "home": {
						// Home goes through SlideoutAction, which hands it on to the base handler.
						this.SlideoutAction ("home");
                        break;
                    }
                default: {
                        break;
                    }
            }
        }

        private void invoiceTappedMethod(object obj) {
            if (obj == null) {
                return;
            }

            // Invoices of a sent record cannot be edited, so taps on them are ignored.
            if (ar.Sent) {
                return;
            }

            handleInvoiceTapped(obj as InvoiceViewCellModel);
        }

        /// <summary>
        /// Overridable. The default opens the pay page for the tapped invoice's Payment and
        /// recomputes totals when that page reports done.
        /// </summary>
        protected virtual void handleInvoiceTapped(InvoiceViewCellModel invoiceViewCellModel) {
            ARPayInvoiceView view = new ARPayInvoiceView(ar, invoiceViewCellModel.Payment);
            view.OnDone = OnPaymentComplete;
            navigation.PushAsync(view, false);
        }

        private void OnPaymentComplete(object obj = null) {
            applyPaymentsToInvoices();
        }

        /// <summary>
        /// The paid side is Cash plus Check from ar, and the invoices supply the amount and applied
        /// sums. Example: Cash 100 and Check 50 with invoices of Total 80/Paid 80 and Total
        /// 120/Paid 40 give TotalAmount 200.00, TotalPaid 150.00, TotalApplied 120.00 and
        /// TotalDifference 30.00. A negative difference means more was applied than was received.
        /// </summary>
        protected virtual void applyPaymentsToInvoices() {
            float paymentPaid = ar.Cash + ar.Check;

            float headerAmount = 0;
            float headerApplied = 0;
            float headerDifference = paymentPaid;

            this.partial = null;
            foreach (InvoiceViewCellModel model in this.Invoices) {
                Payment invoice = model.Payment;
                headerAmount += invoice.Total;
                headerApplied += invoice.Paid;

                // Raising with a null property name tells the cell to refresh, so each row shows
                // its current Paid value.
                model.NotifyPropertyChanged(null);
            }
            // The sums are stored back on ar, so other pages reading the record see the same
            // totals.
            ar.Total = headerAmount;
            ar.Applied = headerApplied;

            headerDifference = paymentPaid - headerApplied;

            this.TotalAmount = headerAmount.ToString("F2");
            this.TotalPaid = paymentPaid.ToString("F2");
            this.TotalApplied = headerApplied.ToString("F2");
            this.TotalDifference = headerDifference.ToString("F2");
            this.NotifyPropertyChanged("TotalAmount");
            this.NotifyPropertyChanged("TotalPaid");
            this.NotifyPropertyChanged("TotalApplied");
            this.NotifyPropertyChanged("TotalDifference");

            this.NotifyPropertyChanged("HasPartialPayment");
            this.NotifyPropertyChanged("PartialPaymentInvoice");
            this.NotifyPropertyChanged("PartialUnpaidAmount");
        }
    }
}
