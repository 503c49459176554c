/*
 * Drives the app end to end through the accounts-receivable flow for customer C100. Each test
 * starts an AR header, enters cash and check on the payment screen and applies the payment to the
 * two invoices. It then reopens, sends or deletes the saved AR and checks both the screens and the
 * receivables stored on the test server. Each test opens its own AppSession and activates it
 * first; Tap, StartNewOfType and Activate come from NewOrderTests, and session.WaitFor with
 * ModelOf gives the view model of the page that appears. Changes go through session.Run, most
 * reads through Platform.RunOnMainThread, and anything asynchronous is polled with
 * Platform.WaitUntil under a timeout.
 */
using System;
using System.Linq;
using System.Threading;
using Phone;
using Rg.Plugins.Popup.Services;
using Shared.Commands;
using Shared.Ordering.Containers;
using Shared.ViewCellModels.Headers;
using Shared.ViewModels.AccountsReceivable;
using Shared.ViewModels.Headers;
using Shared.ViewModels.Sending;
using Shared.ViewPopups.Headers;
using Shared.Views.AccountsReceivable;
using Shared.Views.Headers;
using Shared.Views.Sending;
using Xunit;
using static BELLABEX.Tests.NewOrderTests;

namespace BELLABEX.Tests
{
    /// <summary>Accounts receivable: an AR header for C100 (invoices INV-5001 182.40 and INV-5002 96.15 in data.json).</summary>
    public class ARTests
    {
        /// <summary>New, group NORTH, customer C100, type "Collect payment": the menu of the AR header made.</summary>
        static ARMenuViewModel NewAR(AppSession session, HeaderViewModel home)
        {
            StartNewOfType(session, home, "C100", "AR");
            // WaitFor yields the AR menu view once it is shown, and ModelOf gives its view model,
            // which the tests then drive through its commands.
            return session.ModelOf<ARMenuViewModel>(session.WaitFor<ARMenuView>());
        }

        /// <summary>Enters the cash and check taken on the payment screen (a check wants its number), then opens the invoice
        /// list and pays each invoice in full (the pay screen keeps an amount within what is left of the payment).</summary>
        static ARInvoiceListViewModel PayBothInFull(AppSession session, ARMenuViewModel menu, string cash, string check = "")
        {
            Tap(session, menu.PayCommand);
            var payment = session.ModelOf<ARPaymentViewModel>(session.WaitFor<ARPaymentView>());
            session.Run(() => { payment.CashAmount = cash; payment.CheckAmount = check; });
            // With a check amount, the first Done is refused with a "Check Number Required"
            // dialog, so the helper dismisses it, enters check number 1234 and taps Done again.
            if (check != "")
            {
                Tap(session, payment.DoneCommand);
                // The dialog appears asynchronously, so this waits up to ten seconds for one
                // before reading its title.
                Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Count > 0, TimeSpan.FromSeconds(10)));
                Assert.Equal("Check Number Required", Platform.Dialogs[0].Title);
                Platform.Dialogs[0].Press("Okay");
                session.Run(() => payment.CheckNumber = "1234");
            }
            Tap(session, payment.DoneCommand);
            // Done returns to the AR menu, and the invoice list is opened from there.
            session.WaitFor<ARMenuView>();
            Tap(session, menu.InvoiceCommand);
            var list = session.ModelOf<ARInvoiceListViewModel>(session.WaitFor<ARInvoiceListView>());
            // The loop goes over a copy of the invoices taken before any is paid, so paying one
            // does not change what is being enumerated.
            foreach (var invoice in list.Invoices.ToList())
            {
                // Tapping an invoice's checkbox opens its pay screen; Full then Apply pays the
                // invoice and returns to the list, which must be shown before the next invoice is
                // tapped.
                Tap(session, invoice.CheckboxTappedCommand, invoice);
                var pay = session.ModelOf<ARPayInvoiceViewModel>(session.WaitFor<ARPayInvoiceView>());
                Tap(session, pay.FullCommand);
                Tap(session, pay.ApplyCommand);
                session.WaitFor<ARInvoiceListView>();
            }
            return list;
        }

        /// <summary>Send (on the AR menu or the home row's popup), then send the AR picked on the select screen: its row on
        /// the sending screen.</summary>
        static SendARViewCellModel Send(AppSession session, TapCommand send)
        {
            Tap(session, send);
            var select = session.ModelOf<SelectViewModel>(session.WaitFor<SelectView>());
            // The select screen must list exactly one header, already selected, so only this AR is
            // sent.
            Assert.True(Assert.Single(select.Headers).Selected);
            Tap(session, select.SendCommand);
            var sending = session.ModelOf<SendMultipleViewModel>(session.WaitFor<SendMultipleView>());
            // The sending screen also lists just this AR; the cast fails the test if its row is
            // not an AR row.
            return (SendARViewCellModel)Assert.Single(sending.Headers);
        }

        /// <summary>
        /// Sending finishes asynchronously, so the status text is read on the main thread and
        /// polled for up to a minute until it contains the expected text.
        /// </summary>
        static bool Shows(SendARViewCellModel row, string text) =>
            Platform.WaitUntil(() => Platform.RunOnMainThread(() => row.StatusText).Contains(text), TimeSpan.FromSeconds(60));

        [Fact]
        public void APaymentAppliedToTwoInvoicesLeavesTheRightBalanceOnEach()
        {
            using var session = new AppSession();
            var menu = NewAR(session, Activate(session));
            // 278.55 is the sum of the two invoices: 182.40 + 96.15.
            Assert.Contains(menu.HeaderDetails, d => d.Label == "Balance due" && d.Value == "278.55");
            // 150.00 cash plus a 100.00 check gives 250.00 to apply.
            var list = PayBothInFull(session, menu, "150.00", "100.00");

            Platform.RunOnMainThread(() =>
            {
                // Of the 250.00 collected, INV-5001 takes all of its 182.40 and INV-5002 the
                // remaining 67.60, so 96.15 − 67.60 = 28.55 stays unpaid on it.
                Assert.Equal(new[] { "0.00", "28.55" }, list.Invoices.Select(i => i.Unpaid));
                // All 250.00 collected is applied, so the difference between collected and applied
                // is 0.00.
                Assert.Equal(("278.55", "250.00", "0.00"), (list.TotalAmount, list.TotalApplied, list.TotalDifference));
            });
        }

        [Fact]
        public void AnARReopenedFromTheHomeListIsSentAndGetsTheServersConfirmation()
        {
            using var session = new AppSession();
            var menu = NewAR(session, Activate(session));
            // 250.00 cash splits as 182.40 to INV-5001 and 67.60 to INV-5002, the same split
            // checked on the server at the end.
            PayBothInFull(session, menu, "250.00");
            // Back from the invoice list lands on the AR menu again, whose slideout is then used
            // to go home.
            Assert.True(Platform.PressBack());
            var menuAgain = session.ModelOf<ARMenuViewModel>(session.WaitFor<ARMenuView>());
            // Home from the menu, with the saved AR read back from the database as after a restart.
            session.Run(() => { HeaderContainer.Clear(); menuAgain.SlideoutAction("home"); });
            var home = session.ModelOf<HeaderViewModel>(session.WaitFor<HeaderView>());

            // With the BELLABEX customizer, the tapped AR row opens the AR menu.
            var row = Assert.IsType<ARViewCellModel>(Assert.Single(home.Headers));
            Tap(session, home.HeaderTappedCommand, row);
            var reopened = session.ModelOf<ARMenuViewModel>(session.WaitFor<ARMenuView>());
            // Read back from the database, the reopened menu still shows 250.00 cash, 250.00 paid
            // on invoices and three header details.
            Platform.RunOnMainThread(() => Assert.Equal(("250.00", "250.00", 3), (reopened.PaymentCashText, reopened.InvoicePaidText, reopened.HeaderDetails.Count)));
            var sent = Send(session, reopened.SendCommand);

            // If CONFIRM: never shows within the minute, the last status text becomes the failure
            // message.
            Assert.True(Shows(sent, "CONFIRM:"), Platform.RunOnMainThread(() => sent.StatusText));
            // The server's stored receivable is found by the AR's key, and its confirmation must
            // match the one written back to the local AR.
            var receivable = session.Server.Api.Receivables[row.AR.Key];
            Assert.Equal(receivable.Confirmation, row.AR.ConfirmationNumber);
            // The amounts are compared to two decimal places: 182.40 + 67.60 = 250.00.
            Assert.Equal(182.40, session.Server.Api.Paid["INV-5001"], 2);
            Assert.Equal(67.60, session.Server.Api.Paid["INV-5002"], 2);
        }

        [Fact]
        public void APaymentLargerThanTheInvoicesLeavesAnUnappliedDifferenceThatTheSenderWarnsOfUntilBypassed()
        {
            using var session = new AppSession();
            var menu = NewAR(session, Activate(session));
            // 300.00 against invoices totalling 278.55 pays both in full and leaves 300.00 −
            // 278.55 = 21.45 unapplied.
            var list = PayBothInFull(session, menu, "300.00");
            Platform.RunOnMainThread(() =>
            {
                Assert.Equal(new[] { "0.00", "0.00" }, list.Invoices.Select(i => i.Unpaid));
                Assert.Equal("21.45", list.TotalDifference);
            });
            Assert.True(Platform.PressBack());
            session.WaitFor<ARMenuView>();
            session.Run(() => menu.SlideoutAction("home"));
            var row = (ARViewCellModel)Assert.Single(session.ModelOf<HeaderViewModel>(session.WaitFor<HeaderView>()).Headers);
            // The row's option command opens ARHeaderPopup, which is awaited as the top of the
            // popup stack before its view model is read.
            Tap(session, row.OptionCommand);
            Assert.True(Platform.WaitUntil(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is ARHeaderPopup, TimeSpan.FromSeconds(10)));

            var sent = Send(session, session.ModelOf<ARHeaderPopupViewModel>(PopupNavigation.Instance.PopupStack.Last()).SendCommand);
            // With an unapplied difference, sending stops at ATTENTION NEEDED and no confirmation
            // number is written to the AR.
            Assert.True(Shows(sent, "ATTENTION NEEDED"), Platform.RunOnMainThread(() => sent.StatusText));
            Assert.True(string.IsNullOrEmpty(sent.AR.ConfirmationNumber));
            // Tapping the held row on the sending screen, the current page, brings up the warning;
            // "Send anyway" lets it run on to a confirmation.
            Tap(session, session.ModelOf<SendMultipleViewModel>(Platform.CurrentPage).HeaderTappedCommand, sent);
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Count > 0, TimeSpan.FromSeconds(10)));
            Assert.Contains("278.55 is applied to invoices but 300.00 was collected", Platform.Dialogs[0].Message);
            Platform.Dialogs[0].Press("Send anyway");
            Assert.True(Shows(sent, "CONFIRM:"), Platform.RunOnMainThread(() => sent.StatusText));
        }

        [Fact]
        public void ClearAllEmptiesTheSavedPaymentAndTheARDeletedFromHomeLeavesTheServer()
        {
            using var session = new AppSession();
            // Turns on background sync, so the saved AR reaches the server without being sent; the
            // later waits on the stored receivables depend on this.
            session.Server.Api.Data["Parameters"]["sync background"] = "true";
            var menu = NewAR(session, Activate(session));
            Tap(session, menu.PayCommand);
            var payment = session.ModelOf<ARPaymentViewModel>(session.WaitFor<ARPaymentView>());
            // The check number is entered with the amounts so that Done is not stopped by the
            // check number dialog.
            session.Run(() => { payment.CashAmount = "50.00"; payment.CheckAmount = "20.00"; payment.CheckNumber = "77"; });
            Tap(session, payment.DoneCommand);
            session.WaitFor<ARMenuView>();
            // Reopening the payment screen shows that all three values were kept.
            Tap(session, menu.PayCommand);
            payment = session.ModelOf<ARPaymentViewModel>(session.WaitFor<ARPaymentView>());
            Assert.Equal(("50.00", "20.00", "77"), (payment.CashAmount, payment.CheckAmount, payment.CheckNumber));
            // The "clear all" slideout action empties cash, check and check number, so after Done
            // the menu shows 0.00 for both amounts.
            Tap(session, payment.SlideoutCommand, "clear all");
            Tap(session, payment.DoneCommand);
            session.WaitFor<ARMenuView>();
            Platform.RunOnMainThread(() => Assert.Equal(("0.00", "0.00"), (menu.PaymentCashText, menu.PaymentCheckText)));

            session.Run(() => menu.SlideoutAction("home"));
            var home = session.ModelOf<HeaderViewModel>(session.WaitFor<HeaderView>());
            var row = (ARViewCellModel)Assert.Single(home.Headers);
            Assert.True(string.IsNullOrEmpty(row.AR.CheckNumber));
            var stored = session.Server.Api.Receivables;
            // Stored receivables are only read under a lock on session.Server.Api; the wait ends
            // once background sync has stored one with Cash 0.
            Assert.True(Platform.WaitUntil(() => { lock (session.Server.Api) return stored.Values.Any(r => (double)r.Header["Cash"] == 0); }, TimeSpan.FromSeconds(30)));
            // Swiping the row right asks to delete it; "Yes" removes it from home, and background
            // sync is then expected to delete the receivable on the server as well.
            Tap(session, row.SwipeRightCommand);
            Assert.True(Platform.WaitUntil(() => Platform.Dialogs.Count > 0, TimeSpan.FromSeconds(10)));
            Platform.Dialogs[0].Press("Yes");
            Assert.True(Platform.WaitUntil(() => home.Headers.Count == 0, TimeSpan.FromSeconds(10)));
            Assert.True(Platform.WaitUntil(() => { lock (session.Server.Api) return stored.Count == 0; }, TimeSpan.FromSeconds(30)));
        }
    }
}
