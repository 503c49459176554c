/*
 * Fetches item data for an order through three requests: lookup by item number, search by filter
 * and text, and browse by parameters. Each builds a request from the user and the order's key,
 * customers and types. When Settings.IsOffline is true the request goes to a shared offline
 * procedure, otherwise it is posted to the service. Lookup and Search always return a non-null
 * response with empty item lists filled in. Search and Browse may repeat the call once through the
 * offline procedure if a failed post leads the connectivity check to switch the app offline.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.Collections.Generic;
using AirServices.DTO.Requests;
using AirServices.DTO.Responses;
using AirServices.DTO.Responses.Base;

using Shared.Setup;
using Shared.Ordering;
using Shared.Ordering.Headers;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Setup.Config;
using Shared.Ordering.Filters;
using Shared.Ordering.Auxiliary;
using Shared.WebApi;
using Shared.WebApi.Base;
using Shared.WebApi.Objects;
using Shared.Serializers;
using Shared.WebApi.Offline;

namespace Shared.WebApi
{
    public class WebApiItem : WebApiClient
    {
        /// <summary>
        /// Default lookup timeout of 15 seconds; it is also passed to the base client and restored
        /// on every online lookup unless an override is set.
        /// </summary>
        private static double timeoutMillis = 15000;

        /// <summary>
        /// Per-instance lookup timeout in milliseconds; any value above -1 replaces the 15 second
        /// default for Lookup only, while Search and Browse set their own 60 second timeout.
        /// </summary>
        public double lookupTimeoutOverride = -1;
        private bool suppressPopups;
        private Settings settings;

        /// <summary>
        /// Static, so every instance of this class shares the same offline procedure objects.
        /// </summary>
        private static OfflineProcedureLookup procedureLookup = new OfflineProcedureLookup();
        private static OfflineProcedureSearch procedureSearch = new OfflineProcedureSearch();
        private static OfflineProcedureBrowse procedureBrowse = new OfflineProcedureBrowse();

        /// <summary>
        /// Stores whether popups are suppressed; the other constructor leaves it false.
        /// </summary>
        public WebApiItem(bool suppressPopups, Settings settings) : base(timeoutMillis, 5)
        {
            this.suppressPopups = suppressPopups;
            this.settings = settings;
        }

        public WebApiItem(Settings settings) : base(timeoutMillis, 5) 
        {
            this.settings = settings;
        }


        /// <summary>
        /// Exceptions and unsuccessful posts are not thrown to the caller but reported through
        /// ServiceFailureEncountered on the returned response, which is never null.
        /// </summary>
        public async Task<ItemDetailResponseRev> Lookup(User user, Order order, Ordering.Elements.Item item, double milliseconds = 0)
        {
            ItemDetailRequest request = null;
            ItemDetailResponseRev response = null;
            bool failureEncountered = false;

            try
            {
                LookupParameters parameters = new LookupParameters();
                // The double is truncated toward zero, so 1500.9 becomes 1500.
                parameters.Millis = (int)milliseconds;

                request = new ItemDetailRequest();
                request.User = user;
                request.ActiveOrderKey = order?.Key;
                request.Customers = order.Customers;
                request.OrderTypes = order.Types;

                request.Value = item.Number;
                request.Params = parameters;

                // The offline branch sets the failure flag only if the procedure throws.
                if (this.settings.IsOffline)
                    response = await procedureLookup.Execute(request);
                else
                {
                    String fullUrl = this.url + "/item/lookup";

                    // HttpClient rejects a Timeout change once it has started sending requests, so
                    // the empty catch keeps the previous timeout instead of failing the lookup.
                    try
                    {
                        if (lookupTimeoutOverride > -1)
                        {
                            client.Timeout = TimeSpan.FromMilliseconds(lookupTimeoutOverride);
                        }
                        else
                        {
                            client.Timeout = TimeSpan.FromMilliseconds(timeoutMillis);
                        }
                    }
                    catch { }

                    PostResult<ItemDetailResponseRev> result = await Post<ItemDetailResponseRev>(fullUrl, request);
                    response = result.Value;

                    // An unsuccessful post can still carry a value, so the response is kept and
                    // only the flag is raised.
                    if(result.Successful == false)
                    {
                        failureEncountered = true;
                    }
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException ex1)
            {
                failureEncountered = true;
                String msg = ex1.Message;
            }
            catch(HttpRequestException ex2)
            {
                failureEncountered = true;
                String msg = ex2.Message;
            }
            catch (Exception ex3)
            {
                failureEncountered = true;
                String msg = ex3.Message;
            }

            // The defaults below let callers read ItemDetails and ItemSetDisplay without null
            // checks, even after an exception.
            if (response == null)
                response = new ItemDetailResponseRev();

            if (response.ItemDetails == null)
                response.ItemDetails = new List<ItemDetail>();

            if (response.ItemSetDisplay == null)
                response.ItemSetDisplay = new ItemSetDisplay();

            // Set last so it overwrites whatever the service or offline procedure put in this
            // field.
            response.ServiceFailureEncountered = failureEncountered;

            return response;
        }


        /// <summary>
        /// Returns a non-null response whose item list is empty when the call fails or throws;
        /// failures are not reported to the caller.
        /// </summary>
        public async Task<ItemSearchResponseRev> Search(User user, Order order, Filter filter, String value = "")
        {
            ItemSearchRequest request = null;
            ItemSearchResponseRev response = null;
            // The loop runs at most twice: only a failed online post can set this again, and the
            // second pass goes to the offline procedure, which never does.
            bool calling = true;

            while (calling)
            {
                calling = false;

                try
                {
                    request = new ItemSearchRequest();
                    request.User = user;
                    request.ActiveOrderKey = order?.Key;
                    request.Customers = order.Customers;
                    request.OrderTypes = order.Types;
                    request.Filter = filter;
                    request.Value = value;

                    if (this.settings.IsOffline)
                        response = await procedureSearch.Execute(request);
                    else
                    {
                        String fullUrl = this.url + "/item/search";
                        // Search and browse allow 60 seconds, longer than the lookup default.
                        client.Timeout = TimeSpan.FromSeconds(60);

                        PostResult<ItemSearchResponseRev> result = await Post<ItemSearchResponseRev>(fullUrl, request);
                        response = result.Value;

                        if (result.Successful == false)
                        {
                            // After a failed post the connectivity check runs and may switch the
                            // settings to offline.
                            await Connectivity.ConnectionV2.AssessAndAlert(false, true, false);

                            // If the check switched the app offline, the same request is repeated
                            // against the offline search procedure.
                            if (this.settings.IsOffline)
                                calling = true;
                        }
                    }
                }
                catch (System.Threading.Tasks.TaskCanceledException)
                { }
                catch (TimeoutException)
                { }
                catch (Exception ex)
                {
                    String msg = ex.Message;
                }
            }

            if (response == null)
                response = new ItemSearchResponseRev();

            if (response.ItemDetails == null)
                response.ItemDetails = new List<ItemDetail>();

            if (response.ItemSetDisplay == null)
                response.ItemSetDisplay = new ItemSetDisplay();

            return response;
        }



        /// <summary>
        /// Same flow and retry as Search, but with no defaults filled in: the result is null when
        /// the call throws, so callers must handle null.
        /// </summary>
        public async Task<ItemBrowseResponse> Browse(User user, Order order, BrowseRequestParameters parameters)
        {
            ItemBrowseRequest request = null;
            ItemBrowseResponse response = null;
            bool calling = true;

            while (calling)
            {
                calling = false;

                try
                {
                    request = new ItemBrowseRequest();
                    request.User = user;
                    request.ActiveOrderKey = order?.Key;
                    request.Customers = order.Customers;
                    request.OrderTypes = order.Types;
                    request.Parameters = parameters;

                    if (this.settings.IsOffline)
                        response = await procedureBrowse.Execute(request);
                    else
                    {
                        String fullUrl = this.url + "/item/browse";
                        client.Timeout = TimeSpan.FromSeconds(60);

                        PostResult<ItemBrowseResponse> result = await Post<ItemBrowseResponse>(fullUrl, request);
                        response = result.Value;

                        if (result.Successful == false)
                        {
                            await Connectivity.ConnectionV2.AssessAndAlert(false, true, false);

                            if (this.settings.IsOffline)
                                calling = true;
                        }
                    }
                }
                catch (System.Threading.Tasks.TaskCanceledException)
                { }
                catch (TimeoutException)
                { }
                catch (Exception ex)
                {
                    String msg = ex.Message;
                }
            }

            return response;
        }
    }
}
