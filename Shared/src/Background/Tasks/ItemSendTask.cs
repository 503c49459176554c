/*
 * Uploads one order item and, after the server accepts it, reports it synced with the time Process
 * started. It waits until 2000 ms after CreatedAt before it is ready. If the item or its order is
 * deleted, Process succeeds without a server call and the synced report is skipped.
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
	public class ItemSendTask : BackgroundTask
    {
		private Order order;
		private Item item;
		private DateTime TaskStartedAt;
        private bool saveOnComplete = true;

		public ItemSendTask(Settings settings, Order order, Item item)
        {
			this.settings = settings;
			this.order = order;
			this.item = item;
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
                // This key is shared with ItemDeleteTask: the later of the two replaces the other
                // while it waits.
                return "I-" + item.ID.ToString();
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

            item.ReportSynced(TaskStartedAt);
        }

		public override async Task<bool> Process()
		{
			bool successful = false;

			TaskStartedAt = DateTime.Now;

			// Either flag ends the task as done, and no upload is attempted.
			if ( item.Deleted || item.OrderDeleted )
			{
				saveOnComplete = false;
				return true; 
			}

			try
			{
                WebApiSend send = new WebApiSend();
                SendItemResponse response = await send.Item(settings.User, order, item);
                
                if ( response != null )
                {
                    // Status 1 is success; a null response, another status or an exception makes
                    // the handler requeue the task.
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
