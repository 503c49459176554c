/*
 * Asks the web API for version information for a user by posting a VersionRequest to /version/get
 * with a 30 second timeout. Network exceptions and all other exceptions are caught and ignored, so
 * a failed check returns null instead of throwing.
 */
using AirServices.DTO.Requests;
using AirServices.DTO.Responses;
using Plugin.Permissions;
using Shared.Legacy.Objects;
using Shared.WebApi.Base;
using System;
using System.Threading.Tasks;

namespace Shared.WebApi
{
    public class WebApiVersion : WebApiClient
    {
        #region Variables and Declarations

		/// <summary>
		/// Half the send client's timeout: 30000 milliseconds, passed to the base client as its
		/// first argument.
		/// </summary>
		private static double timeoutMillis = 30000;
		#endregion

		#region Constructors and Destructors

		public WebApiVersion() : base(WebApiVersion.timeoutMillis, 0)
        {
        }

        #endregion 

        #region Methods

        public async Task<VersionResponse> Check(Setup.Config.User user)
        {
            VersionRequest request = null;
            VersionResponse response = null;

            try
            {
                request = new VersionRequest()
                {
                    User = user
                };

                string requestUrl = url + "/version/get";

				PostResult<VersionResponse> result = await this.Post<VersionResponse>(requestUrl, request);
				response = result.Value;
			}

			catch (System.Net.WebException)
			{
			}
			catch (Exception)
            {
			}
			return response;
		}
		#endregion
	}
}
