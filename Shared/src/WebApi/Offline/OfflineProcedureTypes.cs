/*
 * Runs the "order_types" procedure and builds a single TypePrompt. Its header comes from the first
 * row of the first result set, and its Items come from every row of the second.
 */
using AirServices.DTO.Responses;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Serializers;
using Shared.WebApi.Objects;
using Shared.WebApi.Offline.DB;
using System.Collections.Generic;
using AirServices.DTO.Requests;
using System.Threading.Tasks;
using Shared.Converters;

namespace Shared.WebApi.Offline
{
    public class OfflineProcedureTypes : SQLiteProcedure
    {
        public OfflineProcedureTypes
        (
        ) : base
        (
            "order_types",
            true
        )
        {
        }

        public async Task<OrderTypeResponseRev> Execute
        (
            OrderTypeRequest request
        )
        {
            var response = new OrderTypeResponseRev();

            List<ClientOfflineProperty> properties = new List<ClientOfflineProperty>
            {
                new ClientOfflineProperty("@user", JSON.Serialize(request.User)),
                new ClientOfflineProperty("@customers", JSON.Serialize(request.Customers)),
                new ClientOfflineProperty("@ordertype", JSON.Serialize(request.OrderTypes))
            };

            TypePrompt orderPrompt = null;

            List<SQLiteResult> results = Execute(request.User, properties);

            // Both a result set and a first row are required; otherwise OrderPrompt is left unset
            // and the status is NotFound. Rows after the first in set 0 are ignored.
            if (results.Count > 0 && results[0].Rows.Count > 0)
            {
                orderPrompt = new TypePrompt(results[0].Rows[0]);
                orderPrompt.Items = new List<TypePromptItem>();

                // This branch needs only one set, yet the second set is read without a check, so a
                // successful result must hold two sets.
                foreach (var row in results[1].Rows)
                {
                    orderPrompt.Items.Add(new TypePromptItem(row));
                }

                response.OrderPrompt = orderPrompt;
            }
            else
            {
                response.Status = Status.NotFound;
            }

            return response;
        }
    }
}
