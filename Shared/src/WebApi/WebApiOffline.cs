/*
 * Drives a server-side offline data job for a user through five posts: fetching customers,
 * fetching assets, starting generation with a key and customer list, polling status by key, and
 * cancelling. Each call raises its own completion event with the request and response after it
 * finishes, whether or not it succeeded, and all exceptions are swallowed. Generate and Cancel are
 * async void, so callers learn of their outcome only through their events.
 */
using System;
using System.Threading.Tasks;
using System.Text;

using System.Net.Http;
using System.Security.Cryptography;
using System.Collections.Generic;

using AirServices.DTO.Requests;
using AirServices.DTO.Responses;
using Shared.Setup;
using Shared.Setup.Config;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements;



namespace Shared.WebApi
{
    public class WebApiOffline : Base.WebApiClient
    {
        /// <summary>
        /// Ten second timeout handed to the base client.
        /// </summary>
        private static double timeoutMillis = 10000;

        public delegate void OnOfflineCustomersCompleteHandler(OfflineRequest request, OfflineResponse response);
        public delegate void OnOfflineAssetsCompleteHandler(OfflineRequest request, OfflineResponse response);
        public delegate void OnOfflineGenerateCompleteHandler(OfflineRequest request, OfflineResponse response);
        public delegate void OnOfflineStatusCompleteHandler(OfflineRequest request, OfflineResponse response);
        public delegate void OnOfflineCancelCompleteHandler(OfflineRequest request, OfflineResponse response);

        public event OnOfflineCustomersCompleteHandler OnOfflineCustomersComplete;
        public event OnOfflineAssetsCompleteHandler OnOfflineAssetsComplete;
        public event OnOfflineGenerateCompleteHandler OnOfflineGenerateComplete;
        public event OnOfflineStatusCompleteHandler OnOfflineStatusComplete;
        public event OnOfflineCancelCompleteHandler OnOfflineCancelComplete;


        public WebApiOffline() : base(timeoutMillis, 0) { }

        /// <summary>
        /// Always returns a non-null response with a non-null Customers list, and the event
        /// receives that same filled-in response.
        /// </summary>
        public async Task<OfflineResponse> Customers(User user)
        {
            OfflineRequest request = null;
            OfflineResponse response = null;

            try
            {
                request = new OfflineRequest();
                request.User = user;

                String fullUrl = url + "/offline/customers";

                PostResult<OfflineResponse> result = await this.Post<OfflineResponse>(fullUrl, request);
                response = result.Value;
            }
            catch (Exception ex)
            {
            }

            if (response == null)
                response = new OfflineResponse();

            if (response.Customers == null)
                response.Customers = new List<Customer>();

            if (OnOfflineCustomersComplete != null)
                OnOfflineCustomersComplete(request, response);

            return response;
        }


        /// <summary>
        /// Unlike Customers, no default is supplied: the event handler and the caller receive null
        /// if the post throws.
        /// </summary>
        public async Task<OfflineResponse> Assets(User user)
        {
            OfflineRequest request = null;
            OfflineResponse response = null;

            try
            {
                request = new OfflineRequest();
                request.User = user;

                String fullUrl = url + "/offline/assets";

                PostResult<OfflineResponse> result = await this.Post<OfflineResponse>(fullUrl, request);
                response = result.Value;
            }
            catch (Exception ex)
            {
              }

            if (OnOfflineAssetsComplete != null)
                OnOfflineAssetsComplete(request, response);

            return response;
        }


        /// <summary>
        /// Cannot be awaited; the one second delay runs before OnOfflineGenerateComplete fires, and
        /// the event always receives a null response.
        /// </summary>
        public async void Generate(User user, string key, List<string> customers)
        {
            OfflineRequest request = null;

            try
            {
                request = new OfflineRequest();
                request.User = user;
                request.Key = key;
                request.Customers = customers;

                String fullUrl = url + "/offline/generate";
              
                // The request is serialized to JSON by the base client's contentToJSON and sent as
                // UTF-8 with a JSON content type.
                var content = new StringContent(contentToJSON(request), Encoding.UTF8, "application/json");
                client.PostAsync(fullUrl, content);

                await System.Threading.Tasks.Task.Delay(1000);
            }
            catch (Exception ex)
            {
                       
            }

            if (OnOfflineGenerateComplete != null)
                OnOfflineGenerateComplete(request, null);

            return;
        }


        /// <summary>
        /// The event is raised before any default is applied, so handlers can see a null response
        /// when the post throws.
        /// </summary>
        public async Task<OfflineResponse> Status(User user, String key)
        {
            OfflineRequest request = null;
            OfflineResponse response = null;

            try
            {
                request = new OfflineRequest();
                request.User = user;
                request.Key = key;

                String fullUrl = url + "/offline/status";

                PostResult<OfflineResponse> result = await this.Post<OfflineResponse>(fullUrl, request);
                response = result.Value;
            }
            catch (Exception ex)
            {
             }

            if (OnOfflineStatusComplete != null)
                OnOfflineStatusComplete(request, response);

            if (request == null)
                response = new OfflineResponse();

            return response;
        }


        /// <summary>
        /// Cannot be awaited; the event carries the response, which is null if the post throws.
        /// </summary>
        public async void Cancel(User user)
        {
            OfflineRequest request = null;
            OfflineResponse response = null;

            try
            {
                request = new OfflineRequest();
                request.User = user;

                String fullUrl = url + "/offline/cancel";

                PostResult<OfflineResponse> result = await this.Post<OfflineResponse>(fullUrl, request);
                response = result.Value;
            }
            catch (Exception ex) 
            {
                      }

            if (OnOfflineCancelComplete != null)
                OnOfflineCancelComplete(request, response);
        }
    }
}
