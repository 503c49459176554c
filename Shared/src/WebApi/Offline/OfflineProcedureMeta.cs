/*
 * Runs the "order_meta_data" procedure and nests its rows into Instruction objects. The first
 * result set gives the instructions, keyed by Key. The second gives InstructionItem rows, each
 * appended to the instruction named by its ParentKey. Instructions are returned in the
 * dictionary's enumeration order.
 */
using AirServices.DTO.Responses;
using AirServices.DTO.Requests;
using Shared.Ordering.Auxiliary;
using Shared.Serializers;
using Shared.WebApi.Offline.DB;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Shared.WebApi.Offline
{
    public class OfflineProcedureMeta : SQLiteProcedure
    {
        public OfflineProcedureMeta
        (
        ) : base
        (
            "order_meta_data",
            true
        )
        {
        }

        public async Task<OrderMetaResponseRev> Execute
        (
            OrderMetaRequest request
        )
        {
            var response = new OrderMetaResponseRev();

            List<ClientOfflineProperty> properties = new List<ClientOfflineProperty>
            {
                new ClientOfflineProperty("@user", JSON.Serialize(request.User)),
                new ClientOfflineProperty("@customers", JSON.Serialize(request.Customers)),
                new ClientOfflineProperty("@ordertype", JSON.Serialize(request.OrderTypes))
            };

            Dictionary<string, Instruction> temp = new Dictionary<string, Instruction>();

            List<SQLiteResult> results = Execute(request.User, properties);

            if (results.Count > 0)
            {
                foreach (var row in results[0].Rows)
                {
                    Instruction instruction = new Instruction(row);
                    instruction.Items = new List<InstructionItem>();
                    // Keys must be unique, because Dictionary.Add throws ArgumentException on a
                    // repeated Key.
                    temp.Add(instruction.Key, instruction);
                }

                foreach (var row in results[1].Rows)
                {
                    InstructionItem item = new InstructionItem(row);
                    // Every item's ParentKey must match an instruction from the first set;
                    // otherwise the indexer throws KeyNotFoundException.
                    var parent = temp[item.ParentKey];
                    parent.Items.Add(item);
                }
            }
            else
            {
                response.Status = Status.NotFound;
            }

            // Set even on NotFound, so callers get an empty list rather than null.
            response.Instructions = temp.Values.ToList();

            return response;
        }
    }
}
