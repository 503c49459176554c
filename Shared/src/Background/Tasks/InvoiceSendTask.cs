/*
 * Uploads one payment for an AR and, after the server accepts it, reports it synced with the time
 * Process started. It waits until 2000 ms after CreatedAt before it is ready. If the payment or
 * its AR is marked deleted, Process succeeds without calling the server and makes no synced
 * report, so the task simply leaves the queue.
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

namespace Shared.Background.Tasks
{
	public class InvoiceSendTask : BackgroundTask
    {
		private AR ar;
		private Payment invoice;
		private DateTime TaskStartedAt;
        private bool saveOnComplete = true;

		public InvoiceSendTask(Settings settings, AR ar, Payment invoice)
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
				// This is the same key as InvoiceDeleteTask for this payment, so the later of the
				// two replaces the other while it waits.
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

            // Example: with invoice.Deleted false and a null AR, the upload goes ahead; with an AR
            // present and marked deleted, the shortcut is taken.
            if ( invoice.Deleted || ( invoice.AR != null && invoice.AR.Deleted ) )
            {
                saveOnComplete = false;
                return true;
            }

			try
			{
                WebApiSend send = new WebApiSend();
                SendPaymentResponse response = await send.Payment(settings.User, ar, invoice);
                
                if ( response != null )
                {
                    // Status 1 is success; any other outcome leaves false, and the handler
                    // requeues the task.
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
