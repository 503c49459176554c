/*
 * Runs the "receipt_formats" procedure with the request's user, customers and order types
 * serialized to JSON, and turns each row of the first result set into a ReceiptFormat. Any later
 * sets are ignored.
 */
using AirServices.DTO.Responses;
using AirServices.DTO.Requests;
using Shared.Printing;
using Shared.Serializers;
using Shared.WebApi.Offline.DB;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.WebApi.Offline
{
    public class OfflineProcedureReceiptFormats : SQLiteProcedure
    {
        public OfflineProcedureReceiptFormats
        (
        ) : base
        (
            "receipt_formats",
            true
        )
        {
        }

        public async Task<PrintResponse> Execute
        (
            PrintRequest request
        )
        {
            var response = new PrintResponse();

            List<ClientOfflineProperty> properties = new List<ClientOfflineProperty>
            {
                new ClientOfflineProperty("@user", JSON.Serialize(request.User)),
                new ClientOfflineProperty("@customers", JSON.Serialize(request.Customers)),
                new ClientOfflineProperty("@ordertype", JSON.Serialize(request.OrderTypes))
            };

            // Assigned to the response in every case, so callers receive an empty list rather than
            // null on NotFound.
            List<ReceiptFormat> receiptFormats = new List<ReceiptFormat>();

            List<SQLiteResult> results = Execute(request.User, properties);

            if (results.Count > 0)
            {
                foreach (var row in results[0].Rows)
                {
                    receiptFormats.Add(new ReceiptFormat(row));
                }
            }
            else
            {
                // Only a missing result set leads here; a first set without rows yields an empty
                // list and leaves Status untouched.
                response.Status = Status.NotFound;
            }

            response.ReceiptFormats = receiptFormats;

            return response;
        }
    }
}
