/*
 * Builds order-start and check-in requests from a user, a customer list and order types, and gets
 * each answer either from the web service or from a static local procedure, chosen by
 * settings.IsOffline at call time. Types, Parameters and Meta make a single attempt, swallow every
 * exception and substitute an empty response when nothing came back. CheckInFilter alone loops,
 * repeating the post until it yields a value or the base client's maximumAttempts runs out. The
 * three offline procedures are static fields, so every instance shares them.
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
    /// <summary>
    /// Order start data (types, parameters, meta) and check-in filters. Each has a local offline
    /// procedure except the check-in filter.
    /// </summary>
    public class WebApiOrder : WebApiClient
    {
        /// <summary>
        /// Passed to the base constructor. No method in this class changes client.Timeout
        /// afterwards.
        /// </summary>
        private static double timeoutMillis = 5000;
        /// <summary>
        /// Read on every call rather than cached, so switching IsOffline between calls changes the
        /// source of the next answer. A null Settings throws inside each try block, and callers get
        /// the empty default.
        /// </summary>
        private Settings settings;

        /// <summary>
        /// Static procedures are created once per type, not per instance.
        /// </summary>
        private static OfflineProcedureTypes procedureTypes = new OfflineProcedureTypes();
        private static OfflineProcedureMeta procedureMeta = new OfflineProcedureMeta();
        private static OfflineProcedureParams procedureParams = new OfflineProcedureParams();

        public WebApiOrder(Settings settings) : base(timeoutMillis, 5) 
        {
            this.settings = settings;
        }

        /// <summary>
        /// Never returns null. A failure or exception gives an empty OrderTypeResponseRev.
        /// </summary>
        public async Task<OrderTypeResponseRev> Types(User user, List<Customer> customers, List<Ordering.Auxiliary.Type> types)
        {
            OrderTypeRequest request = null;
            OrderTypeResponseRev response = null;

            try
            {
                request = new OrderTypeRequest();
                request.User = user;
                request.Customers = customers;
                request.OrderTypes = types;

                // Offline, the HTTP path is skipped entirely. A null from the procedure is still
                // replaced by the empty default below.
                if (this.settings.IsOffline)
                    response = await procedureTypes.Execute(request);
                else
                {
                    String fullUrl = this.url + "/order/start/type";

                    // The URL is the base url plus a fixed path, so url must not end in a slash or
                    // the path gets a double one.
                    PostResult<OrderTypeResponseRev> result = await Post<OrderTypeResponseRev>(fullUrl, request);
                    // Result.Successful is never checked here, so a failed post with a null Value
                    // falls through to the empty default like any other miss.
                    response = result.Value;
                }
            }
            catch (Exception ex)
            {
            }

            // This default is created after the try block, so it covers both a thrown exception
            // and a null Value.
            if (response == null)
                response = new OrderTypeResponseRev();

            return response;
        }

        /// <summary>
        /// Never returns null. Failures are indistinguishable from an empty result.
        /// </summary>
        public async Task<OrderParameterResponseRev> Parameters(User user, List<Customer> customers, List<Ordering.Auxiliary.Type> types)
        {
            OrderParameterRequest request = null;
            OrderParameterResponseRev response = null;

            try
            {
                request = new OrderParameterRequest();
                request.User = user;
                request.Customers = customers;
                request.OrderTypes = types;

                if (this.settings.IsOffline)
                    response = await procedureParams.Execute(request);
                else
                {
                    String fullUrl = this.url + "/order/start/parameters";

                    PostResult<OrderParameterResponseRev> result = await Post<OrderParameterResponseRev>(fullUrl, request);
                    // As in Types, a failed post leaves Value null and nothing records the
                    // failure.
                    response = result.Value;
                }
            }
            catch (Exception ex)
            {
            }

            if (response == null)
                response = new OrderParameterResponseRev();

            return response;
        }


        /// <summary>
        /// Never returns null, and Instructions is always a list, possibly empty.
        /// </summary>
        public async Task<OrderMetaResponseRev> Meta(User user, List<Customer> customers, List<Ordering.Auxiliary.Type> types)
        {
            OrderMetaRequest request = null;
            OrderMetaResponseRev response = null;

            try
            {
                request = new OrderMetaRequest();
                request.User = user;
                request.Customers = customers;
                request.OrderTypes = types;

                if (this.settings.IsOffline)
                    response = await procedureMeta.Execute(request);
                else
                {
                    String fullUrl = this.url + "/order/start/meta";

                    PostResult<OrderMetaResponseRev> result = await Post<OrderMetaResponseRev>(fullUrl, request);
                    response = result.Value;
                }
            }
            catch (Exception ex)
            {
            }

            if (response == null)
                response = new OrderMetaResponseRev();

            // Defaulted separately because a real service reply can still carry a null
            // Instructions.
            if (response.Instructions == null)
                response.Instructions = new List<Instruction>();

            return response;
        }


        /// <summary>
        /// Retries while the response is null, up to maximumAttempts. Offline, no call is made, so
        /// every pass does nothing and an empty response comes back.
        /// </summary>
        public async Task<CheckInFilterResponse> CheckInFilter(User user, List<Customer> customers, List<Ordering.Auxiliary.Type> types, CheckInFilter previous = null)
        {
            CheckInFilterRequest request = null;
            CheckInFilterResponse response = null;

            int attempts = 0;

            // With the post-increment and a maximumAttempts of 5, the checks run at 0 through 4,
            // giving five passes at most.
            while (attempts++ < maximumAttempts && response == null)
            {
                // An exception leaves response null, so the loop retries at once with no delay. A
                // persistent fault, such as null settings, uses up every attempt.
                try
                {
                    // The request is rebuilt on each pass, but from the same arguments, so every
                    // attempt sends identical content.
                    request = new CheckInFilterRequest();
                    request.User = user;
                    request.Customers = customers;
                    request.OrderTypes = types;
                    request.Previous = previous;

                    // There is no offline procedure for check-in filters. Offline callers always
                    // get the empty default.
                    if (this.settings.IsOffline == false)
                    {
                        String fullUrl = this.url + "/order/checkin/filter";

                        PostResult<CheckInFilterResponse> result = await Post<CheckInFilterResponse>(fullUrl, request);
                        // A non-null Value ends the loop even if the post reported failure,
                        // because only null is tested.
                        response = result.Value;
                    }
                }
                catch (Exception ex)
                {
                }
            }

            // Reached after the attempts run out with no value, or after an offline run.
            if (response == null)
                response = new CheckInFilterResponse();

            return response;
        }
    }
}
