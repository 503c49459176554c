/*
 * Second-generation offline data client: checks when a user's offline package was last modified,
 * asks the service to prepare data, reports that a download finished, and uploads call log
 * entries. The package check sends a HEAD request to a user-named zip file under a caller-supplied
 * base url, while the other calls post to the configured service url. Failures are swallowed and
 * surface as null results.
 */
using System;
using System.Threading.Tasks;

using System.Net.Http;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Linq;

using AirServices.DTO.Requests;
using AirServices.DTO.Responses.Base;

using Shared.Setup;
using Shared.Setup.Config;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements;



namespace Shared.WebApi
{
    public class WebApiOfflineV2 : Base.WebApiClient
    {
        private static double timeoutMillis = 10000;

        public WebApiOfflineV2() : base(timeoutMillis, 0) { }


        /// <summary>
        /// Returns the Last-Modified time of the user's package, or null when the request fails or
        /// the header is absent.
        /// </summary>
        public async Task<DateTime?> GetOfflineDataDateTime(User user, String offlineUrl)
        {
            try
            {
                // Takes the value of the first user property whose key is exactly "UserId".
                String userId = user.Properties.FirstOrDefault(x => x.Key == "UserId")?.Value;

                String fullUrl = offlineUrl + "/" + userId + ".zip";

                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Head, fullUrl);
                // SendAsync does not throw for non-success status codes, so a missing file usually
                // shows up as a null LastModified below rather than as an exception.
                HttpResponseMessage response = await client.SendAsync(request);

                if (response == null)
                    return null;

                var properties = response.Content?.Headers;

                if (properties == null)
                    return null;

                DateTimeOffset? dateTimeOffset = properties.LastModified;

                if (dateTimeOffset == null)
                    return null;

                // DateTimeOffset.DateTime drops the offset, so the result holds the server's clock
                // time with an unspecified kind, not a converted local time.
                DateTime dateTime = dateTimeOffset.Value.DateTime;
                return dateTime;
            }
            catch
            {
                //Will always get to this condition if user has no offline
                //Therefore returning null
            }

            return null;
        }

        /// <summary>
        /// The user ids travel in the request's Customers field; returns null if the post throws.
        /// </summary>
        public async Task<Response> RequestOfflineData(User user, List<String> userIds)
        {
            Response response = null;
            OfflineRequest request = null;

            try
            {
                request = new OfflineRequest();
                request.User = user;
                request.Customers = userIds;

                String fullUrl = url + "/offline/request";

                var result = await this.Post<Response>(fullUrl, request);

                response = result.Value;
            }
            catch (Exception ex)
            { }


            return response;
        }


        /// <summary>
        /// Returns the service's response, or null if the post throws.
        /// </summary>
        public async Task<Response> ReportOfflineDownloadComplete(User user)
        {
            Response response = null;
            OfflineRequest request = null;

            try
            {
                request = new OfflineRequest();
                request.User = user;

                String fullUrl = url + "/offline/complete";

                var result = await this.Post<Response>(fullUrl, request);

                response = result.Value;
            }
            catch (Exception ex)
            { }


            return response;
        }

        /// <summary>
        /// Completes without signalling success or failure: the service response is read and
        /// discarded and exceptions are swallowed.
        /// </summary>
        public async Task ReportOfflineCallLogs(User user, List<string> logEntries)
        {
            OfflineLogReport request = null;

            try
            {
                request = new OfflineLogReport();
                request.User = user;
                request.Entries = logEntries;

                String fullUrl = url + "/offline/log";

                var result = await this.Post<Response>(fullUrl, request);
                Response response = result.Value;
            }
            catch (Exception ex)
            { }
        }
    }
}
