/*
 * Asks the server to delete one payment of an AR and reports the payment synced once the server
 * confirms. It waits until 2000 ms after CreatedAt before it is ready. When the payment's AR is
 * already marked deleted, Process succeeds without calling the server and Complete skips the
 * synced report. Unlike ARDeleteTask, it removes no local rows.
 */
using System;
using Shared.Background.Abstracts;
using Shared.Setup;
using System.Threading.Tasks;
using Shared.WebApi.Objects;
using Xamarin.Forms;
using Shared.Ordering.Elements;
using Shared.Extensions;
using Shared.Background.Enums;
using AirServices.DTO.Responses;
using Shared.WebApi;
using Shared.Ordering.Headers;
using Shared.Data.Repositories;

namespace Shared.Background.Tasks
{
	public class InvoiceDeleteTask : BackgroundTask
    {
		private AR ar;
		private Payment invoice;
		private DateTime TaskStartedAt;
        private bool saveOnComplete = true;

		public InvoiceDeleteTask(Settings settings, AR ar, Payment invoice)
        {
			this.settings = settings;
			this.ar = ar;
			this.invoice = invoice;
        }

        public override bool ReadyToProcess
        {
            get
            {
                if ( DateTime.Now.Subtract(CreatedAt).TotalMilliseconds > 2000 )
                {
                    return true;
                }

                return false;
            }
        }

        public override string Key
        {
            get
            {
				// This shares "IP-" with InvoiceSendTask, so a delete enqueued after a waiting
				// send replaces it.
				return "IP-" + invoice.ID.ToString();
            }
        }

        public override BackgroundTaskPriority Priority
        {
            get
            {
                return Enums.BackgroundTaskPriority.Normal;
            }
        }


        public override void Complete()
        {
            if ( !saveOnComplete )
            {
                return;
            }

			invoice.ReportSynced(TaskStartedAt);
        }

		public override async Task<bool> Process()
		{
			bool successful = false;

			TaskStartedAt = DateTime.Now;

            // The AR may be null; only a non-null AR that is marked deleted takes the shortcut.
            if ( invoice.AR != null && invoice.AR.Deleted )
            {
                saveOnComplete = false;
                return true;
            }

			try
			{
                WebApiSend send = new WebApiSend();
                // This sends the ar given to the constructor, not invoice.AR.
                SendPaymentResponse response = await send.DeletePayment(settings.User, ar, invoice);
                
                if ( response != null )
                {
                    // Only Status 1 ends the task; anything else, or an exception, makes the
                    // handler retry.
                    if ( response.Status == 1 )
                    {
                        successful = true;
                    }
                }
			}
			catch (Exception)
			{
			}

			return successful;
		}

    }
}
