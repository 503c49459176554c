/*
 * Sends an order to the server in two stages that IHeaderSender callers can run separately or
 * together through Send. Prepare syncs the order and its unsynced items through the background
 * queue. It then confirms the connection, has the server check the order, and reconciles alerts.
 * Finish locks the order, calls the server's Finish for a confirmation number, logs analytics and
 * may switch the app out of offline mode. The cancelling, cancelled and complete flags are shared
 * between the stages and Cancel. Cancel raises cancelling and then waits until a stage reports
 * cancelled or Finish reports complete.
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
    public class OrderSender : IHeaderSender
    {
        private Settings settings;
        private Order order;
        private bool cancelling;
        private bool cancelled;
        /// <summary>
        /// Set when Finish ends, whether it succeeded, lost connection or threw; Cancel's wait loop
        /// also exits on it.
        /// </summary>
        private bool complete;

        public OrderSender(Settings settings, Order order)
        {
            this.settings = settings;
            this.order = order;
        }

        public Shared.Delegates.Delegates.OnStatusTextChangedDelegate OnStatusTextChanged { get; set; }
        public Shared.Delegates.Delegates.OnStatusChangedDelegate OnStatusChanged { get; set; }
        public Shared.Delegates.Delegates.OnCounterChangedDelegate OnCounterChanged { get; set; }

        public Header Header
        {
            get { return order; }
        }

        public bool Cancelled
        {
            get { return cancelled; }
        }

        public bool Cancelling
        {
            get { return cancelling; }
        }

        private void reportStatus(Status status, string text)
        {
            if (OnStatusChanged != null) OnStatusChanged(status);
            if (OnStatusTextChanged != null) OnStatusTextChanged(text);
        }

        /// <summary>
        /// Finish runs only when Prepare succeeded; otherwise an empty string is returned.
        /// </summary>
        public async Task<string> Send()
        {
            var successful = await Prepare();
            var confirmationNumber = "";
            if (successful)
            {
                confirmationNumber = await Finish();
            }

            return confirmationNumber;
        }

        public async Task<bool> Prepare()
        {
            // Flags are reset so a cancel from an earlier send does not stop this one.
            cancelled = false;
            cancelling = false;
            var successful = false;
            try
            {
                reportStatus(Status.None, "PREPARING ITEMS TO SEND...");
                await Task.Delay(1000);

                // Aggressive and the temporary creation permission are switched on only for the
                // duration of this sync and switched off again below.
                BackgroundTaskHandler.Aggressive = true;
                BackgroundTaskFactory.TemporaryAllowTaskCreation = true;
                BackgroundTaskHandler.Enqueue(order);

                var items = order.All().FindAll(x => x.RequiresSync);
                foreach (var item in items)
                {
                    BackgroundTaskHandler.Enqueue(item);
                }

                if (BackgroundTaskHandler.TasksInQueue)
                {
                    BackgroundTaskHandler.Start();
                    // Passing OnCounterChanged lets the caller follow sync progress; Cancel calls
                    // StopAwaiting, which can end this wait early.
                    await BackgroundTaskHandler.AwaitCompletion(OnCounterChanged);
                    await BackgroundTaskHandler.Stop(10000d);
                }

                BackgroundTaskFactory.TemporaryAllowTaskCreation = false;
                BackgroundTaskHandler.Aggressive = false;

                // Checked after the sync so a cancel raised while waiting stops before any server
                // check.
                if (cancelling)
                {
                    cancelled = true;
                    return false;
                }

                // The connection is reassessed because the sync may have taken long enough for it
                // to drop.
                var f = await ConnectionV2.Assess(false, true, false);
                if (!f.HasConnection)
                {
                    reportStatus(Status.Failed, "LOST CONNECTION");
                    return false;
                }

                reportStatus(Status.None, "CHECKING CURRENT ORDER...");
                await Task.Delay(1000);
                // Error alerts are removed and every other alert is marked inactive. Alerts the
                // server returns are then reactivated, and the inactive leftovers are purged
                // below, so only alerts the server still reports survive.
                order.Alerts.RemoveAll(x => x.Type.ToLower() == "error");
                order.Alerts.ForEach(x => x.Active = false);
                var api = new WebApiSend();
                var response = await api.CheckOrder(settings.User, order);
                foreach (var alert in response.Alerts)
                {
                    // A known AlertID keeps its local copy, reactivated and moved to the end,
                    // unless bypassed, in which case it is dropped. An unknown one is appended as
                    // active.
                    var a = order.Alerts.FirstOrDefault(x => x.AlertID == alert.AlertID);
                    if (a == null)
                    {
                        alert.Active = true;
                        order.Alerts.Add(alert);
                    }
                    else
                    {
                        a.Active = true;
                        order.Alerts.Remove(a);
                        if (!a.Bypassed) order.Alerts.Add(a);
                    }
                    order.Save(false);
                }
                if (cancelling)
                {
                    cancelled = true;
                    return false;
                }

                // Removes alerts the server no longer reported in this check, then saves the
                // result.
                order.Alerts.RemoveAll(x => !x.Active);
                order.Save(false);

                if (order.Alerts.Any(x => x.AttentionRequired))
                {
                    reportStatus(Status.Failed, "ATTENTION NEEDED");
                    // A shorter half-second pause than the other status updates before failing.
                    await Task.Delay(500);
                    return false;
                }
                successful = true;
            }
            catch
            {
                reportStatus(Status.Failed, "UNKNOWN ERROR OCCURRED");
            }
            finally
            {
                // The finally block also runs on the early returns. If Prepare failed while a
                // cancel was pending, this marks it cancelled so Cancel's wait loop can exit.
                if (!successful && cancelling) cancelled = true;
            }

            return successful;
        }

        /// <summary>
        /// Checks for cancel before and after the connection check. A cancel sets cancelled rather
        /// than complete, which also releases Cancel's wait.
        /// </summary>
        public async Task<string> Finish()
        {
            var confirmationNumber = "";
            if (cancelling)
            {
                cancelled = true;
                return "";
            }

            try
            {
                var f = await ConnectionV2.Assess(false, true, false);
                if (!f.HasConnection)
                {
                    reportStatus(Status.Failed, "LOST CONNECTION");
                    complete = true;
                    return "";
                }

                if (cancelling)
                {
                    cancelled = true;
                    return "";
                }

                reportStatus(Status.None, "SENDING ORDER...");
                await Task.Delay(1000);

                // Locked before the server call; it stays locked if the call fails.
                order.Lock();

                var api = new WebApiSend();
                var response = await api.Finish(settings.User, order);
                // A zero status leaves the number empty and leads to the failure branch.
                if (response.Status != 0)
                {
                    confirmationNumber = response.ConfirmationNumber;
                }

                // Written even when empty, clearing any earlier confirmation number.
                order.ConfirmationNumber = confirmationNumber;
                if (String.IsNullOrEmpty(confirmationNumber))
                {
                    // Analytics failures are swallowed so they cannot affect the send result.
                    try
                    {
                        var dic = new Dictionary<string, string>();
                        if (order.Customers.Count > 0)
                        {
                            dic.Add("Customer", order.Customers[0].Number);
                        }

                        for (int i = 0; i < order.Types.Count; i++)
                        {
                            dic.Add("Order Type " + (i + 1), order.Types[i].Value + " - " + order.Types[i].Description);
                        }

                        dic.Add("Items", order.All().Count.ToString());
                        Analytics.TrackEvent("Order Send Failed", dic);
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
                        if (order.Customers.Count > 0)
                        {
                            dic.Add("Customer", order.Customers[0].Number);
                        }

                        for (int i = 0; i < order.Types.Count; i++)
                        {
                            dic.Add("Order Type " + (i + 1), order.Types[i].Value + " - " + order.Types[i].Description);
                        }

                        dic.Add("Items", order.All().Count.ToString());
                        dic.Add("Confirmation Number", order.ConfirmationNumber);
                        Analytics.TrackEvent("Order Send Successful", dic);
                    }
                    catch
                    {
                    }

                    // SentOn is set only on success; a message alert turns success into a warning.
                    order.SentOn = DateTime.Now;
                    if (order.Alerts.Any(x => x.IsMessage))
                    {
                        reportStatus(Status.Warning, "MESSAGE RECEIVED");
                    }
                    else
                    {
                        reportStatus(Status.Success, "SENT " + order.SentOn.ToString("MM/dd/yy hh:mm tt") + " - CONFIRM:" + order.ConfirmationNumber);
                    }

                    // When the OfflineStopPostSend setting is on, a successful send takes the app
                    // out of offline mode. The change is saved to the shared Settings.Instance and
                    // announced through ConnectionV2.
                    var settingsReader = new SettingsReader(settings);
                    if (settingsReader.OfflineStopPostSend)
                    {
                        Settings.Instance.IsOffline = false;
                        Settings.Instance.Save();
                        ConnectionV2.ReportModeChange();
                    }
                }
                await Task.Delay(1000);
                // Force-saves on both the success and the failure branch.
                order.ForceSave();
            }
            catch
            {
                reportStatus(Status.Failed, "UNKNOWN ERROR OCCURRED");
            }

            // Reached after a send attempt or an exception, but not on the cancel returns.
            complete = true;
            return confirmationNumber;
        }

        /// <summary>
        /// Clears cancelled first so a stale value cannot end the wait early. It then raises
        /// cancelling, releases any background wait and polls every 100 ms until a stage reports
        /// cancelled or Finish reports complete.
        /// </summary>
        public async Task Cancel()
        {
            cancelled = false;
            cancelling = true;
            BackgroundTaskHandler.StopAwaiting();
            while (!cancelled && !complete)
            {
                await Task.Delay(100);
            }
        }
    }
}
