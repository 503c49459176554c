/*
 * Drives the accounts-receivable menu screen for one AR header. It exposes the customer name, cash
 * and check amounts, invoice totals and send availability as bindable properties, and each getter
 * recomputes its value from the header on every read. Five tap commands open the payment, invoice,
 * instruction and send screens or clear payment data. Each opened screen gets an OnDone callback
 * that raises change notifications for the properties it can affect, and those notifications are
 * what make the bindings read the getters again. The header must be non-null when the constructor
 * runs, because the constructor and most getters dereference it.
 */
using Shared.Commands;
using Shared.Controls.Panels;
using Shared.Extensions;
using Shared.Ordering.Auxiliary;
using Shared.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Shared.ViewModels.AccountsReceivable
{
    using Header = Shared.Ordering.Headers.AR;

    public class ARMenuViewModel : BaseViewModel
    {
        /// <summary>
        /// AR header passed to the constructor; every getter below reads from it, and clearMethod
        /// writes to it directly.
        /// </summary>
        private Header ar;
        private ParameterReader parameterReader;

        public ObservableCollection<Detail> HeaderDetails { get; set; } = new ObservableCollection<Detail>();

        public override string PrimaryHeaderDisplayString
        {
            get
            {
                // Falls back to the base title when the header has no customers; otherwise the
                // first customer's display name is shown.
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
                return "AR MENU";
            }
        }

        public override ObservableCollection<HamburgerMenuItem> HamburgerMenuItems
        {
            get
            {
                // A new collection is built on every read, so raising a change for
                // HamburgerMenuItems rebuilds the list with the current SEND visibility and
                // instruction flags.
                ObservableCollection<HamburgerMenuItem> menuItems = new ObservableCollection<HamburgerMenuItem>();

                menuItems.Add(new HamburgerMenuItem("HOME", ""));

                if (IsSendVisible)
                    menuItems.Add(new HamburgerMenuItem("SEND", ""));

                // The instructions entry appears only when the header has instructions, and its
                // Alert and Warning flags mirror the header's Incomplete and Warnings values.
                if(ar.Instructions.Count > 0)
                    menuItems.Add(new HamburgerMenuItem("AR INSTRUCTIONS", "instructions") { Alert = HasRequirements, Warning = HasWarning });
                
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

        public bool HasRequirements
        {
            get
            {
                return ar.Incomplete;
            }
        }

        public bool HasWarning
        {
            get
            {
                return ar.Warnings;
            }
        }

        public float PaymentCash
        {
            get
            {
                return ar.Cash;
            }
        }

        public float PaymentCheck
        {
            get
            {
                return ar.Check;
            }
        }

        public string PaymentCashText
        {
            get
            {
                return PaymentCash.ToString("F2");
            }
        }

        public string PaymentCheckText
        {
            get
            {
                return PaymentCheck.ToString("F2");
            }
        }

        public Xamarin.Forms.Color PaymentCashColor
        {
            get
            {
                // Only positive amounts are shown in black; zero or negative amounts are dimmed.
                // The other three color getters below follow the same rule.
                if (PaymentCash > 0)
                    return Xamarin.Forms.Color.Black;
                else
                    return Xamarin.Forms.Color.DimGray;
            }
        }

        public Xamarin.Forms.Color PaymentCheckColor
        {
            get
            {
                if (PaymentCheck > 0)
                    return Xamarin.Forms.Color.Black;
                else
                    return Xamarin.Forms.Color.DimGray;
            }
        }

        public float InvoiceTotal
        {
            get
            {
                // Sums Total across every entry returned by All(). A header with no entries gives
                // 0, which is shown as 0.00 and dimmed.
                return ar.All().Sum(x => x.Total);
            }
        }

        public float InvoicePaid
        {
            get
            {
                // Sums the amount applied to each invoice. Skipping zero entries does not change
                // the sum: entries paid 40 and 0 give 40, shown as 40.00.
                return ar.All().Where(x => x.Paid != 0.0f).Sum(x => x.Paid);
            }
        }

        public string InvoiceTotalText
        {
            get
            {
                return InvoiceTotal.ToString("F2");
            }
        }

        public string InvoicePaidText
        {
            get
            {
                return InvoicePaid.ToString("F2");
            }
        }

        public Xamarin.Forms.Color InvoiceTotalColor
        {
            get
            {
                if (InvoiceTotal > 0)
                    return Xamarin.Forms.Color.Black;
                else
                    return Xamarin.Forms.Color.DimGray;
            }
        }

        public Xamarin.Forms.Color InvoicePaidColor
        {
            get
            {
                if (InvoicePaid > 0)
                    return Xamarin.Forms.Color.Black;
                else
                    return Xamarin.Forms.Color.DimGray;
            }
        }

        public bool IsSendVisible
        {
            get
            {
                // Send is hidden once the header is sent or locked, which also drops SEND from the
                // hamburger menu.
                if (ar.Sent == true || ar.Locked == true)
                    return false;

                return true;
            }
        }

        public TapCommand SendCommand { get; set; }
        public TapCommand ShortcutCommand { get; set; }
        public TapCommand PayCommand { get; set; }
        public TapCommand InvoiceCommand { get; set; }
        public TapCommand ClearCommand { get; set; }

        public System.Collections.Generic.List<Shortcut> Shortcuts { get; set; } = new System.Collections.Generic.List<Shortcut>();

        public ARMenuViewModel(Xamarin.Forms.INavigation navigation, Header ar) : base(navigation)
        {
            this.ar = ar;
            this.parameterReader = new ParameterReader(ar.Parameters);
            
            HeaderDetails.AddRange(ar.Details);

            // Header shortcuts are offered only while Sent is false, so a sent header ends up with
            // blank shortcuts only.
            if (!ar.Sent == true)
            {
                foreach (Shortcut shortcut in ar.Shortcuts)
                    Shortcuts.Add(shortcut);
            }

            // Pads the list to at least three slots with empty Shortcut objects. One header
            // shortcut gives one real and two blank slots, and more than three are all kept.
            while (Shortcuts.Count < 3)
                Shortcuts.Add(new Shortcut());
            
            SendCommand = new TapCommand(sendMethod, 1000);
            ShortcutCommand = new TapCommand(shortcutMethod, 1000);
            PayCommand = new TapCommand(payMethod, 1000);
            InvoiceCommand = new TapCommand(invoiceMethod, 1000);
            ClearCommand = new TapCommand(clearMethod, 1000);
        }

        public async override Task SlideoutAction(object obj)
        {
            // The null-conditional chain sends a null argument to the base handler. The comparison
            // ignores case, so "INSTRUCTIONS" also opens the list.
            if (obj?.ToString()?.ToLower() == "instructions")
            {
                Shared.Views.Instructions.InstructionView view =
                new Views.Instructions.InstructionView(ar);

                // When the instruction view finishes, the flags and the menu are re-read so they
                // reflect whatever the instruction screen changed on the header.
                view.OnDone = (_obj) =>
                {
                    NotifyPropertyChanged("HasRequirements");
                    NotifyPropertyChanged("HasWarning");
                    NotifyPropertyChanged("HamburgerMenuItems");
                };

                await navigation.PushAsync(view, false);
            }
            else
            {
                base.SlideoutAction(obj);
            }
        }

        private async void shortcutMethod(object obj)
        {
            // A null parameter is ignored.
            if (obj == null)
                return;

            Shortcut shortcut = obj as Shortcut;

            // Only the instructions and home actions are handled, compared case-insensitively; any
            // other action does nothing.
            switch (shortcut.Action.ToLower())
            {
                case "instructions":
                    // When the shortcut names no specific instruction, it opens the full
                    // instruction list the same way the slideout menu does.
                    if (shortcut.ShortcutParameters == null || string.IsNullOrEmpty(shortcut.ShortcutParameters.Instruction))
                        SlideoutAction("instructions");
                    else
                    {
                        // Otherwise the named instruction is looked up by case-insensitive key. If
                        // no key matches, or the factory returns no view, the tap does nothing.
                        Instruction instruction = ar.Instructions.FirstOrDefault(x => x.Key.ToLower() == shortcut.ShortcutParameters.Instruction.ToLower());

                        if (instruction != null)
                        {
                            Shared.Ordering.Factories.InstructionViewFactory factory = new Shared.Ordering.Factories.InstructionViewFactory();
                            Views.Instructions.Interfaces.IInstructionView view = factory.Create(ar, instruction, false);

                            if (view != null)
                            {
                                view.OnDone = (_obj) =>
                                {
                                    NotifyPropertyChanged("HasRequirements");
                                    NotifyPropertyChanged("HasWarning");
                                    NotifyPropertyChanged("HamburgerMenuItems");
                                };

                                await navigation.PushAsync(view.Page, false);
                            }
                        }
                    }
                    break;
                case "home":
                    base.SlideoutAction("home");
                    break;
            }
        }

        private async void sendMethod()
        {
            // Offers every unsent header in the container, not only this one, and passes this
            // header alongside.
            Shared.Views.Sending.SelectView view =
                new Views.Sending.SelectView(Shared.Ordering.Containers.HeaderContainer.All.FindAll(x => x.Sent == false), ar);

            await navigation.PushAsync(view, false);
        }

        private async void payMethod()
        {
            Shared.Views.AccountsReceivable.ARPaymentView view =
                new Views.AccountsReceivable.ARPaymentView(ar);

            // On return, only the cash and check texts and colors are refreshed.
            view.OnDone = (obj) =>
            {
                NotifyPropertyChanged("PaymentCashText");
                NotifyPropertyChanged("PaymentCheckText");
                NotifyPropertyChanged("PaymentCashColor");
                NotifyPropertyChanged("PaymentCheckColor");
            };

            navigation.PushAsync(view, false);
        }

        private async void invoiceMethod()
        {
            Shared.Views.AccountsReceivable.ARInvoiceListView view =
                new Views.AccountsReceivable.ARInvoiceListView(ar);

            // On return, only the invoice total and paid texts and colors are refreshed.
            view.OnDone = (obj) =>
            {
                NotifyPropertyChanged("InvoiceTotalText");
                NotifyPropertyChanged("InvoicePaidText");
                NotifyPropertyChanged("InvoiceTotalColor");
                NotifyPropertyChanged("InvoicePaidColor");
            };

            navigation.PushAsync(view, false);
        }

        private async void clearMethod()
        {
            // Nothing changes unless the user confirms.
            bool result = await DisplayAlert("Clear?", "Are you sure you want to clear all payment information?", "Yes", "No");

            if(result)
            {
                ar.Cash = 0;
                ar.Check = 0;
                ar.CheckNumber = "";

                // Each invoice's applied amount is zeroed and saved individually before the header
                // itself is saved.
                foreach(Shared.Ordering.Elements.Payment payment in ar.All())
                {
                    payment.Paid = 0;
                    payment.Save(true);
                }

                ar.Save(true);

                // Passing null signals, by the INotifyPropertyChanged convention, that all
                // properties changed, so every amount, color and the menu refresh at once.
                NotifyPropertyChanged(null);
            }
        }
    }
}
