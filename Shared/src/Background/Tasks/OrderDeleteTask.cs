/*
 * Asks the server to delete an order and, after the server confirms, reports the order synced and
 * removes the order and its items from local storage. Failures and exceptions return false, so the
 * handler retries, and the local data is kept until the server confirms.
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
using Shared.Data.Repositories;
using Shared.Ordering.Headers;

namespace Shared.Background.Tasks
{
	public class OrderDeleteTask : BackgroundTask
    {
		private Order order;
		private DateTime TaskStartedAt;

		public OrderDeleteTask(Settings settings, Order order)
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
                // "O-" is shared with OrderSendTask, so this delete replaces a waiting send for
                // the same order.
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
			order.ReportSynced(TaskStartedAt);

            // Items matched by ParentID == order.ID are removed first, then the order row.
            Repository<Item> itemRepo = new Repository<Item>();
            itemRepo.Delete(x => x.ParentID == order.ID);

            Repository<Order> orderRepo = new Repository<Order>();
            orderRepo.Delete(order);
        }



		public override async Task<bool> Process()
		{
			bool successful = false;

			TaskStartedAt = DateTime.Now;

			try
			{
                WebApiSend send = new WebApiSend();
                SendOrderResponse response = await send.DeleteOrder(settings.User, order);
                
                if ( response != null )
                {
                    // Only Status 1 leads to Complete and the local removal.
                    if ( response.Status == 1 )
                    {
                        successful = true;
                    }
                }
			}
			catch (Exception exc)
			{
				string message = exc.Message;
			}

			return successful;
		}

    }
}
