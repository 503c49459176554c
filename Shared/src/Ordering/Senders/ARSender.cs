/*
 * Sends an accounts-receivable header (AR) to the server in one pass of Send, reporting progress
 * through the status callbacks. First it pushes the header and its unsynced payments through the
 * background task queue. Then it asks the server to check the invoice and merges the returned
 * alerts into the header. If any alert still needs attention it stops. Otherwise it locks the
 * header and calls Finish to obtain a confirmation number. Both outcomes are logged to analytics
 * and the header is force-saved.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Shared.Delegates;
using Shared.Enums;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Base;
using Shared.Setup;
using Shared.Background;
using Shared.Background.Tasks;
using Shared.Background.Factories;
using Shared.Connectivity;
using Shared.Ordering.Elements;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;
using Shared.WebApi;

namespace Shared.Ordering.Senders
{
    public class ARSender : IHeaderSender
    {
        private Settings settings;
        private AR ar;
        private bool cancelling;
        private bool cancelled;

        public ARSender(Settings settings, AR ar)
        {
            this.settings = settings;
            this.ar = ar;
        }

        public Shared.Delegates.Delegates.OnStatusTextChangedDelegate OnStatusTextChanged { get; set; }
        public Shared.Delegates.Delegates.OnStatusChangedDelegate OnStatusChanged { get; set; }
        public Shared.Delegates.Delegates.OnCounterChangedDelegate OnCounterChanged { get; set; }

        public Header Header
        {
            get { return ar; }
        }

        public bool Cancelled
        {
            get { return cancelled; }
        }

        public bool Cancelling
        {
            get { return cancelling; }
        }

        /// <summary>
        /// Raises the status change before the text change; either callback may be unset, and unset
        /// ones are skipped.
        /// </summary>
        private void reportStatus(Status status, string text)
        {
            if(OnStatusChanged != null) OnStatusChanged(status);
            if (OnStatusTextChanged != null) OnStatusTextChanged(text);
        }

        /// <summary>
        /// Returns null when an alert needs attention, an empty string when the send fails or
        /// throws, and the server's confirmation number on success.
        /// </summary>
        public async Task<string> Send()
        {
            string confirmationNumber = "";
            try
            {
                reportStatus(Status.None, "PREPARING PAYMENTS TO SEND...");
                // Each status update is followed by a one-second pause before work continues.
                await Task.Delay(1000);

                // The header and unsynced payments must reach the server before CheckAR and
                // Finish, which act on server-side data; as in OrderSender, the tasks are made even
                // when background sync is off.
                BackgroundTaskFactory.TemporaryAllowTaskCreation = true;
                BackgroundTaskHandler.Enqueue(ar);
                // Only payments flagged as needing sync are queued; already synced ones are not
                // re-sent.
                var payments = ar.All().FindAll(x => x.RequiresSync);
                foreach (var payment in payments)
                {
                    BackgroundTaskHandler.Enqueue(payment);
                }
                // The handler is started and awaited only when something was queued, so a fully
                // synced header skips straight to the check.
                if (BackgroundTaskHandler.TasksInQueue)
                {
                    BackgroundTaskHandler.Start();
                    // Passes no counter callback, so OnCounterChanged is never raised during this
                    // sync.
                    await BackgroundTaskHandler.AwaitCompletion(null);
                    await BackgroundTaskHandler.Stop(10000d);
                }
                BackgroundTaskFactory.TemporaryAllowTaskCreation = false;

                reportStatus(Status.None, "CHECKING CURRENT INVOICE...");
                await Task.Delay(1000);

                // Error alerts from an earlier check are dropped first, compared
                // case-insensitively, so only errors the server reports now remain.
                ar.Alerts.RemoveAll(x => x.Type.ToLower() == "error");
                var api = new WebApiSend();
                var response = await api.CheckAR(settings.User, ar);
                // Merge by AlertID: an unknown alert is appended. A known one keeps its local
                // copy, which is moved to the end, unless it was bypassed, in which case it is
                // dropped from the list.
                foreach (var alert in response.Alerts)
                {
                    var a = ar.Alerts.FirstOrDefault(x => x.AlertID == alert.AlertID);
                    if (a == null)
                    {
                        ar.Alerts.Add(alert);
                    }
                    else
                    {
                        ar.Alerts.Remove(a);
                        if (!a.Bypassed) ar.Alerts.Add(a);
                    }
                    // The header is saved after every merged alert, not once at the end.
                    ar.Save(false);
                }

                if (ar.Alerts.Any(x => x.AttentionRequired))
                {
                    reportStatus(Status.Failed, "ATTENTION NEEDED");
                    await Task.Delay(1000);
                    // Null rather than an empty string lets callers tell "needs attention" apart
                    // from "failed".
                    return null;
                }

                reportStatus(Status.None, "SENDING AR...");
                await Task.Delay(1000);
                // The header is locked before the final call and stays locked even if Finish
                // fails.
                ar.Lock();
                var finish = await api.Finish(settings.User, ar);
                // A zero status leaves the confirmation number empty, which sends control down the
                // failure branch below.
                if (finish.Status != 0)
                {
                    confirmationNumber = finish.ConfirmationNumber;
                }

                // Stored even when empty, so a failed send clears any earlier confirmation number.
                ar.ConfirmationNumber = confirmationNumber;
                if (String.IsNullOrEmpty(confirmationNumber))
                {
                    // Analytics errors are swallowed so they cannot change the send result. Keys
                    // are distinct; for example two types give "Order Type 1" and "Order Type 2".
                    try
                    {
                        var dic = new Dictionary<string, string>();
                        if (ar.Customers.Count > 0)
                        {
                            dic.Add("Customer", ar.Customers[0].Number);
                        }

                        for (int i = 0; i < ar.Types.Count; i++)
                        {
                            dic.Add("Order Type " + (i + 1), ar.Types[i].Value + " - " + ar.Types[i].Description);
                        }

                        dic.Add("Invoices", ar.All().Count.ToString());
                        Analytics.TrackEvent("AR Send Failed", dic);
                    }
                    catch
                    {
                    }

                    reportStatus(Status.Failed, "FAILED TO SEND");
                }
                else
                {
                    try
                    {
                        var dic = new Dictionary<string, string>();
                        if (ar.Customers.Count > 0)
                        {
                            dic.Add("Customer", ar.Customers[0].Number);
                        }

                        for (int i = 0; i < ar.Types.Count; i++)
                        {
                            dic.Add("Order Type " + (i + 1), ar.Types[i].Value + " - " + ar.Types[i].Description);
                        }

                        dic.Add("Invoices", ar.All().Count.ToString());
                        dic.Add("Confirmation Number", ar.ConfirmationNumber);
                        Analytics.TrackEvent("AR Send Successful", dic);
                    }
                    catch
                    {
                    }

                    // SentOn is set only on success; the status text below formats it as
                    // month/day/two-digit year with 12-hour time and AM/PM.
                    ar.SentOn = DateTime.Now;
                    // A message alert turns the success into a warning, and the confirmation text
                    // is not shown.
                    if (ar.Alerts.Any(x => x.IsMessage))
                    {
                        reportStatus(Status.Warning, "MESSAGE RECEIVED");
                    }
                    else
                    {
                        reportStatus(Status.Success, "SENT " + ar.SentOn.ToString("MM/dd/yy hh:mm tt") + " - CONFIRM:" + ar.ConfirmationNumber);
                    }
                }
                await Task.Delay(1000);
                // Runs on both the success and failure paths after the final pause.
                ar.ForceSave();
            }
            catch
            {
                // Any exception ends here. The returned value is whatever confirmationNumber held
                // when it was thrown: empty unless Finish had already produced a number.
                reportStatus(Status.Failed, "UNKNOWN ERROR OCCURRED");
            }

            return confirmationNumber;
        }

        public async Task<bool> Prepare()
        {
            return false;
        }

        public async Task<string> Finish()
        {
            return "";
        }

        public async Task Cancel()
        {
            return;
        }
    }
}
