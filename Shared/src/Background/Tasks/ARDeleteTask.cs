/*
 * Asks the server to delete an AR record and, once the server confirms, removes the AR and its
 * payments from local storage. Process only reports success or failure; the handler calls Complete
 * afterwards, so the local rows stay in place through every failed or thrown attempt while the
 * task is retried.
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
	public class ARDeleteTask : BackgroundTask
    {
		private AR ar;
		private DateTime TaskStartedAt;
        private bool saveOnComplete = true;

		public ARDeleteTask(Settings settings, AR ar)
        {
			this.settings = settings;
			this.ar = ar;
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
                // This shares the "A-" prefix with ARSendTask, so enqueueing this delete replaces
                // a send for the same AR that is still waiting.
                return "A-" + ar.ID.ToString();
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
			// This passes the time Process started, not the completion time.
			ar.ReportSynced(TaskStartedAt);

            // Payments matched by ParentID == ar.ID are removed before their parent AR row.
            Repository<Payment> paymentRepo = new Repository<Payment>();
            paymentRepo.Delete(x => x.ParentID == ar.ID);

            Repository<AR> arRepo = new Repository<AR>();
            arRepo.Delete(ar);
        }



		public override async Task<bool> Process()
		{
			bool successful = false;

			TaskStartedAt = DateTime.Now;

			try
			{
                WebApiSend send = new WebApiSend();
                SendARResponse response = await send.DeleteAR(settings.User, ar);
                if ( response != null )
                {
                    // Only Status 1 counts as success; a null response, any other status or any
                    // exception leaves false, and the handler requeues the task.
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
