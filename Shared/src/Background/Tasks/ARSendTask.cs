/*
 * Uploads one AR record and reports it synced once the server accepts it. If the AR is already
 * marked deleted, Process returns success without calling the server and turns off the synced
 * report, so the task just leaves the queue.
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
	public class ARSendTask : BackgroundTask
    {
		private AR ar;
		private DateTime TaskStartedAt;
        private bool saveOnComplete = true;

		public ARSendTask(Settings settings, AR ar)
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
                // This is the same key as ARDeleteTask: whichever of the two is enqueued later
                // replaces the other while it is still waiting.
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
            // This is false only after the deleted-AR shortcut in Process.
            if ( !saveOnComplete )
            {
                return;
            }

            ar.ReportSynced(TaskStartedAt);
        }



		public override async Task<bool> Process()
		{
			bool successful = false;

			TaskStartedAt = DateTime.Now;

            if ( ar.Deleted )
            {
                saveOnComplete = false;
                return true;
            }

			try
			{
                WebApiSend send = new WebApiSend();
                SendARResponse response = await send.AR(settings.User, ar);
                if ( response != null )
                {
                    // Status 1 is the only success; a null response, another status or an
                    // exception makes the handler retry.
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
