/*
 * Uploads one order header and, once the server accepts it, reports it synced with the time
 * Process started. Unlike the item tasks, it is ready at once. A deleted order skips the server
 * call and the synced report and simply leaves the queue.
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
	public class OrderSendTask : BackgroundTask
    {
		private Order order;
		private DateTime TaskStartedAt;
        private bool saveOnComplete = true;

		public OrderSendTask(Settings settings, Order order)
        {
			this.settings = settings;
			this.order = order;
        }

        public override bool ReadyToProcess
        {
            get
            {
                return true;
            }
        }

        public override string Key
        {
            get
            {
                // This is the same key as OrderDeleteTask, so the later task enqueued replaces the
                // other.
                return "O-" + order.ID.ToString();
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

            order.ReportSynced(TaskStartedAt);
        }

		public override async Task<bool> Process()
		{
			bool successful = false;

			TaskStartedAt = DateTime.Now;

            // The flag is read at processing time, so an order deleted after it was enqueued is
            // not uploaded.
            if ( order.Deleted )
            {
                saveOnComplete = false;
                return true;
            }

			try
			{
                WebApiSend send = new WebApiSend();
                SendOrderResponse response = await send.Order(settings.User, order);
                
                if ( response != null )
                {
                    // Status 1 is success; anything else, or an exception, requeues the task.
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
