/*
 * Asks the server to delete one item of an order, then reports the item synced with the time
 * Process started. It becomes ready 2000 ms after CreatedAt. When the item's order is already
 * deleted, Process returns success at once and Complete skips the report. Local rows are left in
 * place.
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
	public class ItemDeleteTask : BackgroundTask
    {
		private Order order;
		private Item item;
		private DateTime TaskStartedAt;
        private bool saveOnComplete = true;

        public ItemDeleteTask(Settings settings, Order order, Item item)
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
                // The "I-" prefix is shared with ItemSendTask, so a later delete replaces a
                // waiting send for the same item.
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

			// Only the order flag is checked here; an item that is itself marked deleted still
			// goes to the server.
			if ( item.OrderDeleted )
			{
				saveOnComplete = false;
				return true;
			}

			try
			{
                WebApiSend send = new WebApiSend();
                SendItemResponse response = await send.DeleteItem(settings.User, order, item);
                
                if ( response != null )
                {
                    // Status 1 is the only success; other statuses or a null response return false
                    // so the handler retries.
                    if ( response.Status == 1 )
                    {
                        successful = true;
                    }
                }
			}
			catch (Exception exc)
			{
				// An exception ends the attempt with false, so the handler requeues the task.
				string message = exc.Message;
			}

			return successful;
		}

    }
}
