/*
 * Fetches label and receipt print formats for a user's customers and order types. Receipt formats
 * come from a shared offline procedure when settings mark the app offline, and from the service
 * otherwise. Label formats are always requested from the service. Both methods swallow errors and
 * return null on failure.
 */
using System;
using System.Threading.Tasks;
using System.Text;

using System.Net.Http;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Net;

using AirServices.DTO.Requests;
using AirServices.DTO.Responses;

using Shared.Setup;
using Shared.Setup.Config;
using Shared.Ordering.Auxiliary;

using Shared.WebApi.Offline;

namespace Shared.WebApi
{
    public class WebApiPrint : Base.WebApiClient
    {
        /// <summary>
        /// Thirty second timeout handed to the base client.
        /// </summary>
        private static double timeoutMillis = 30000;
        private Settings settings;

        private static OfflineProcedureReceiptFormats procedureReceipts = new OfflineProcedureReceiptFormats();

        public WebApiPrint(Settings settings) : base(timeoutMillis, 1) 
        {
            this.settings = settings;
        }

        /// <summary>
        /// Posts directly and deserializes the raw body without checking the HTTP status; returns
        /// null when the call throws or the body does not deserialize.
        /// </summary>
        public async Task<PrintResponse> GetLabelFormats(User user, List<Customer> customers, List<Ordering.Auxiliary.Type> types)
        {
            String json = "";
            PrintRequest request = null;
            PrintResponse response = null;

            try
            {
                request = new PrintRequest();
                request.User = user;
                request.Customers = customers;
                request.OrderTypes = types;

                String fullUrl = url + "/print/labels";

                var content = new StringContent(contentToJSON(request), Encoding.UTF8, "application/json");
                HttpResponseMessage message = await client.PostAsync(fullUrl, content);
                json = await message.Content.ReadAsStringAsync();

                response = Shared.Serializers.JSON.Deserialize<PrintResponse>(json);
            }
            catch (WebException ex)
            {
            }
            catch (Exception ex)
            {
            }

            return response;
        }

        /// <summary>
        /// Returns null if the offline procedure or the post throws; no default response is
        /// supplied.
        /// </summary>
        public async Task<PrintResponse> GetReceiptFormats(User user, List<Customer> customers, List<Ordering.Auxiliary.Type> types)
        {
            PrintRequest request = null;
            PrintResponse response = null;

            try
            {
                request = new PrintRequest();
                request.User = user;
                request.Customers = customers;
                request.OrderTypes = types;

                // The offline branch is chosen per call, so switching Settings.IsOffline takes
                // effect on the next request.
                if (this.settings.IsOffline)
                    response = await procedureReceipts.Execute(request);
                else
                {
                    String fullUrl = url + "/print/receipts";

                    PostResult<PrintResponse> result = await Post<PrintResponse>(fullUrl, request);
                    response = result.Value;
                }
            }
            catch (WebException ex)
            { }
            catch (Exception ex)
            { }

            return response;
        }
    }
}
