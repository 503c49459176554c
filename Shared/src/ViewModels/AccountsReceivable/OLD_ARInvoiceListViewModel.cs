/*
 * Drives an accounts-receivable invoice list. The constructor wraps each payment from ar.All() in
 * an InvoiceViewCellModel, pads the shortcuts to three, and runs a first allocation. Tapping an
 * invoice toggles its selection and calls applyPaymentsToInvoices again. That method spreads the
 * AR's cash plus check across the selected invoices in list order, then publishes formatted totals
 * and the single partly covered invoice. The payment page, the clear-all menu action and the
 * instruction pages all report back through that method or through property-change notifications.
 * Once ar.Sent is true, the send and payment-editing menu entries are hidden, invoice taps are
 * ignored and BackMethod skips saving.
 */
using Shared.Commands;
using Shared.Controls.Panels;

using Shared.Extensions;

using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements;
using Shared.Ordering.Factories;
using Shared.Ordering.Headers;

using Shared.ViewCellModels.AccountsReceivable;
using Shared.ViewCells.AccountsReceivable;

using Shared.Views.AccountsReceivable;
using Shared.Views.Instructions;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace Shared.ViewModels.AccountsReceivable
{
    public class OLD_ARInvoiceListViewModel : Base.BaseViewModel
    {
        /// <summary>
        /// The AR record shared with the payment and instruction pages. Its Sent flag gates editing
        /// throughout, and every allocation pass overwrites its Total and Applied.
        /// </summary>
        protected AR ar;
        ParameterReader parameterReader;
        /// <summary>
        /// The selected invoice left only partly covered by the last allocation, or null. At most
        /// one invoice can be partial, because the remaining amount is zero after it.
        /// </summary>
        protected Payment partial;

        /// <summary>
        /// IsEditPaymentVisible applies the same not-yet-sent test.
        /// </summary>
        public bool IsSendAllowed
        {
            get
            {
                if (ar.Sent) return false;
                return true;

            }
        }

		/// <summary>
		/// Shows the first customer's name, or falls back to the base header when the AR has no
		/// customers.
		/// </summary>
		public override string PrimaryHeaderDisplayString
		{
			get
			{
				if (ar.Customers.Count > 0)
				{
					return ar.Customers[0].DisplayName;
				}
				return base.PrimaryHeaderDisplayString;
			}
		}

		
		public override string SecondaryHeaderDisplayString
        {
            get
            {
                return "AR";
            }
        }

        public ObservableCollection<Detail> HeaderDetails { get; set; } = new ObservableCollection<Detail>();

        /// <summary>
        /// The list is rebuilt on every read, so notifying HamburgerMenuItems after an instruction
        /// page closes picks up fresh Alert and Warning flags. SlideoutAction handles the keys
        /// "clear all", "payment" and "instructions" case-insensitively and passes everything else
        /// to the base.
        /// </summary>
        public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
        {
            get
            {
                ObservableCollection<HamburgerMenuItem> slideOutMenuItems = new ObservableCollection<HamburgerMenuItem>();

                slideOutMenuItems.Add(new HamburgerMenuItem("HOME") { });
                if (IsSendAllowed) slideOutMenuItems.Add(new HamburgerMenuItem("SEND"));
                if (ar.Instructions.Count > 0) slideOutMenuItems.Add(new HamburgerMenuItem("AR INSTRUCTIONS", "instructions") { Alert = HasRequirements, Warning = HasWarning });

                if (IsEditPaymentVisible)
                {
                    slideOutMenuItems.Add(new HamburgerMenuItem(""));
                    slideOutMenuItems.Add(new HamburgerMenuItem(EditPaymentText, "payment"));
                    slideOutMenuItems.Add(new HamburgerMenuItem("CLEAR ALL"));
                }

                slideOutMenuItems.Add(new HamburgerMenuItem(""));
                slideOutMenuItems.Add(new HamburgerMenuItem("USER SETUP"));
                slideOutMenuItems.Add(new HamburgerMenuItem("HELP"));
                slideOutMenuItems.Add(new HamburgerMenuItem("REPORT A PROBLEM"));
                return slideOutMenuItems;
            }
        }

        public virtual bool SelectableTotalsVisible
        {
            get
            {
                return true;
            }
        }

        public virtual bool PayableTotalsVisible
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Mirrors ar.Incomplete. It is re-notified whenever an instruction page finishes, because
        /// that page can change the flag.
        /// </summary>
        public bool HasRequirements
        {
            get { return ar.Incomplete; }
        }

        public bool HasWarning
        {
            get
            {
                return ar.Warnings;
            }
        }

        public virtual string EditPaymentText
        {
            get
            {
                return "ENTER PAYMENT";
            }
        }

        public bool IsEditPaymentVisible
        {
            get
            {
                
                if (ar.Sent)
                {
                    return false;
                }
                return true;
                
            }
        }


        /// <summary>
        /// These setters raise no notification. applyPaymentsToInvoices formats the totals to two
        /// decimals and raises the change events itself.
        /// </summary>
        public string TotalAmount { get; set; }

        public string TotalPaid { get; set; }

        public string TotalApplied { get; set; }

        public string TotalDifference { get; set; }


        public bool HasPartialPayment
        {
            get
            {
                if (partial != null) return true;
                return false;
            }
        }

        public string PartialPaymentInvoice
        {
            get
            {
                if (partial != null)
                    return "PARTIAL " + partial.Number;
                return "";
            }
        }

        public string PartialUnpaidAmount
        {
            get
            {
                // Example: a partial invoice with Total 100 and Paid 40 shows "60.00".
                if (partial != null)
                    return (partial.Total - partial.Paid).ToString("F2");
                return "";
            }
        }


        /// <summary>
        /// One cell per payment from ar.All(). Their order is the order in which
        /// applyPaymentsToInvoices consumes the available amount.
        /// </summary>
        public ObservableCollection<InvoiceViewCellModel> Invoices { get; set; } = new ObservableCollection<InvoiceViewCellModel>();
        public List<Shortcut> Shortcuts { get; set; } = new List<Shortcut>();

        /// <summary>
        /// A new template is built on each read, and each template produces ARInvoiceSelectViewCell
        /// cells.
        /// </summary>
        public virtual DataTemplate InvoiceTemplate
        {
            get
            {
                return new DataTemplate(() =>
                {
                    return new ARInvoiceSelectViewCell();
                });
            }
        }


        public TapCommand PaymentCommand { get; set; }
        public TapCommand ShortcutCommand { get; set; }

        public OLD_ARInvoiceListViewModel(INavigation navigation, AR ar) : base(navigation)
        {
            this.ar = ar;

            parameterReader = new ParameterReader(ar.Parameters);

            HeaderDetails.AddRange(ar.Details);

            foreach (Payment p in ar.All())
            {
                InvoiceViewCellModel vm= new InvoiceViewCellModel(ar, p);
                // The tap command hands the cell model to invoiceTappedMethod, which casts it back
                // to InvoiceViewCellModel.
                vm.CheckboxTappedCommand= new TapCommand(invoiceTappedMethod);
                
                Invoices.Add(vm);
            }

            // Shortcuts are loaded only while the AR is unsent, so a sent AR shows blank shortcuts
            // only.
            if(!ar.Sent)
            {
                foreach (Shortcut shortcut in ar.Shortcuts)
                {
                    Shortcuts.Add(shortcut);
                }
            }

            // Pads with empty Shortcut objects to at least three. For example, two AR shortcuts
            // plus one blank make three, and zero shortcuts become three blanks.
            while (Shortcuts.Count < 3)
            {
                Shortcuts.Add(new Shortcut());
            }

            PaymentCommand = new TapCommand(paymentMethod);
            ShortcutCommand = new TapCommand(shortcutMethod);

            // A virtual call: an overriding applyPaymentsToInvoices runs here before the subclass
            // constructor body, so it must not rely on fields that the body sets.
            applyPaymentsToInvoices();
        }

        public override async Task SlideoutAction(object obj)
        {
            // A null argument becomes "", which falls through to the base handler.
            string s = obj?.ToString() ?? "";

            switch (s.ToLower())
            {
                case "clear all":
                    // Zeroes every paid amount and clears every selection. The allocation that
                    // follows then leaves all invoices unpaid and the applied total at zero.
                    foreach (var vm in Invoices)
                    {
                        vm.Payment.Paid = 0;
                        vm.Selected = false;
                    }
                    applyPaymentsToInvoices();
                    break;

                case "payment":
                    paymentMethod();
                    break;

                case "instructions":
                    var page = new InstructionView(ar);
                    // Re-notifies the flags and the menu so the alert and warning badges reflect
                    // what was completed on the instruction page.
                    page.OnDone = (_obj) =>
                    {
                        NotifyPropertyChanged(nameof(HasRequirements));
                        NotifyPropertyChanged(nameof(HasWarning));
                        NotifyPropertyChanged(nameof(HamburgerMenuItems));
                    };
                    await navigation.PushAsync(page, false);
                    break;

                default:
                    base.SlideoutAction(obj);
                    break;
            }
        }

        public override void BackMethod()
        {
            // The AR and each of its payments are saved only while unsent. A sent record is left
            // as stored, and the screen pops to the root either way.
            if (!ar.Sent)
            {
                ar.Save();
                foreach (Payment p in ar.All())
                    p.Save();
            }
            navigation.PopToRootAsync(false);
        }

        /// <summary>
        /// Opens the payment entry page; when it finishes, the totals are reallocated because cash
        /// or check may have changed.
        /// </summary>
        protected virtual async void paymentMethod()
        {
            var page = new ARPaymentView(ar);
            page.OnDone = onPaymentDone;
            await navigation.PushAsync(page, false);
        }

        void onPaymentDone(object obj)
        {
            applyPaymentsToInvoices();
        }

        protected virtual async void shortcutMethod(object obj)
        {
            if (obj == null) return;

            var shortcut = obj as Shortcut;

            // Action names are matched case-insensitively. Unknown actions do nothing.
            switch (shortcut.Action.ToLower())
            {
                case "instructions":
                    {
                        var parameters = shortcut.ShortcutParameters;

                        // With no named instruction, the full instruction list opens through the
                        // menu path.
                        if (parameters == null || string.IsNullOrEmpty(parameters.Instruction))
                        {
                            SlideoutAction("instructions");
                            break;
                        }

                        // Looks up the instruction by key, case-insensitively. If there is no
                        // match, or the factory returns no view, nothing opens.
                        var i = ar.Instructions.FirstOrDefault(x => x.Key.ToLower() == parameters.Instruction.ToLower());
                        if (i == null)
                        {
                            break;
                        }

                        var factory = new InstructionViewFactory();
                        var view = factory.Create(ar, i);

                        if (view is null)
                        {
                            break;
                        }
                        view.OnDone = (_obj) =>
                        {
                            NotifyPropertyChanged(nameof(HasRequirements));
                            NotifyPropertyChanged(nameof(HasWarning));
                            NotifyPropertyChanged(nameof(HamburgerMenuItems));
                        };

                        await navigation.PushAsync(view.Page, false);
                        break;
                    }

                case "home":
                    SlideoutAction("home");
                    break;

                default:
                    break;
            }
        }

        void invoiceTappedMethod(object obj)
        {
            if (obj == null) return;
            // Taps are ignored once the AR is sent, so selections and paid amounts stay fixed.
            if (ar.Sent) return;

            handleInvoiceTapped(obj as InvoiceViewCellModel);
        }

        /// <summary>
        /// Toggles the invoice's selection and reallocates. Subclasses can override this to react
        /// to a tap differently.
        /// </summary>
        protected virtual void handleInvoiceTapped(InvoiceViewCellModel invoiceViewCellModel)
        {
            invoiceViewCellModel.Selected = !invoiceViewCellModel.Selected;
            applyPaymentsToInvoices();
        }

        /// <summary>
        /// The available amount is cash plus check. Selected invoices consume it in list order,
        /// each taking the smaller of what remains and its Total. Example: cash 100 and check 50,
        /// with selected invoices of 80, 90 and 40. The first gets 80, leaving 70. The second gets
        /// 70, becomes partial and leaves 0. The third gets 0. The result is total 210, applied 150
        /// and difference 0.
        /// </summary>
        protected virtual void applyPaymentsToInvoices()
        {
            float amt = ar.Cash + ar.Check;
            float total = 0;
            float applied = 0;
            float difference = amt;

            partial = null;

            foreach (InvoiceViewCellModel m in Invoices)
            {
                Payment p = m.Payment;

                if (p.Selected)
                {
                    total += p.Total;
                    float f = Math.Min(difference, p.Total);

                    applied += f;
                    p.Paid = f;
                    // An invoice counts as partial only when strictly between zero and its Total.
                    // An invoice that receives nothing is not partial.
                    if (f < p.Total && f > 0)
                    {
                        partial = p;
                    }
                    difference -= f;
                    // difference is the unapplied remainder and is kept from going below zero.
                    if (difference < 0) difference = 0;
                }
                else
                {
                    // Unselected invoices are reset to zero, so deselecting one returns its amount
                    // to the pool for later invoices.
                    p.Paid = 0;
                }
                m.NotifyPropertyChanged(null);
            }

            // These are written back to the AR so that its saved record carries the totals of the
            // current allocation.
            ar.Total = total;
            ar.Applied = applied;

            TotalAmount = total.ToString("F2");
            // TotalPaid is the full tendered amount, not just the part applied.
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
    }

}
