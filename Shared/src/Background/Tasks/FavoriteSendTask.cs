/*
 * Uploads one favorite and, once the server accepts it, reports it synced with the time Process
 * started. It becomes ready only after 2000 ms have passed since CreatedAt; until then the handler
 * requeues it on each turn. Unlike the other send tasks, it has no shortcut for deleted records.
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
using Shared.Ordering.Favorites;
using Shared.Ordering.Headers;

namespace Shared.Background.Tasks
{
	public class FavoriteSendTask : BackgroundTask
    {
		private Favorite favorite;
		private DateTime TaskStartedAt;

		public FavoriteSendTask(Settings settings, Favorite favorite)
        {
			this.settings = settings;
			this.favorite = favorite;
        }

        public override bool ReadyToProcess
        {
            get
            {
                // Example: with CreatedAt 1500 ms ago this returns false; with CreatedAt 2001 ms
                // ago it returns true.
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
                // With the "F-" prefix, a newer send for the same favorite replaces one that is
                // still waiting.
                return "F-" + favorite.ID.ToString();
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
			favorite.ReportSynced(TaskStartedAt);
        }

		public override async Task<bool> Process()
		{
			bool successful = false;

			TaskStartedAt = DateTime.Now;

			try
			{
                WebApiSend send = new WebApiSend();
                SendFavoriteResponse response = await send.SendFavorites(settings.User, favorite);
                
                if ( response != null )
                {
                    // Status 1 is success; a null response, another status or an exception makes
                    // the handler retry.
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
