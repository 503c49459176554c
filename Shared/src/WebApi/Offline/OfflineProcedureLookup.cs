/*
 * Runs the "item_lookup" procedure for an ItemDetailRequest and rebuilds its tabular results into
 * a tree of ItemDetail objects. The request becomes named parameters. The first result set
 * supplies one ItemDetail per row, and every later set supplies children of one kind, attached to
 * their parent through the row's itemid. The kind of each later set is decided by the first row
 * that has a recognized marker column. Once all sets are merged, each item serializes its
 * children; an empty result list marks the response NotFound.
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
    public class OfflineProcedureLookup : SQLiteProcedure
    {
        public OfflineProcedureLookup
        (
        ) : base
        (
            "item_lookup",
            true
        )
        {
        }

        public async Task<ItemDetailResponseRev> Execute
        (
            ItemDetailRequest request
        )
        {
            var response = new ItemDetailResponseRev();

            string value = request.Value;

            // Strips single quotes, then CR and LF, then every backslash from the lookup value
            // before it is bound; for example O'Brien followed by CR LF becomes OBrien. A null
            // Value throws here, since Replace is called on it.
            value = StringCleaner.RemoveSingleQuotes(value);
            value = StringCleaner.RemoveReturns(value);
            value = StringCleaner.RemoveSpecials(value);

            // User, customers, order types and Params travel as JSON text, next to the cleaned
            // plain value.
            List<ClientOfflineProperty> properties = new List<ClientOfflineProperty>
            {
                new ClientOfflineProperty("@user", JSON.Serialize(request.User)),
                new ClientOfflineProperty("@customers", JSON.Serialize(request.Customers)),
                new ClientOfflineProperty("@ordertype", JSON.Serialize(request.OrderTypes)),
                new ClientOfflineProperty("@value", value),
                new ClientOfflineProperty("@props", JSON.Serialize(request.Params))
            };

            List<ItemDetail> itemDetails = null;

            List<SQLiteResult> results = Execute(request.User, properties);

            if (results.Count > 0)
            {
                // Indexes items by ItemLookupId so child rows can be routed to their parent. When
                // two rows share an id, both stay in itemDetails, but only the first is indexed,
                // so children attach to that first one only.
                Dictionary<string, ItemDetail> temp = new Dictionary<string, ItemDetail>();

                foreach (var row in results[0].Rows)
                {
                    if (itemDetails == null)
                    {
                        itemDetails = new List<ItemDetail>();
                    }

                    ItemDetail itemDetail = new ItemDetail(row);
                    itemDetails.Add(itemDetail);

                    if (!temp.ContainsKey(itemDetail.ItemLookupId))
                    {
                        temp.Add(itemDetail.ItemLookupId, itemDetail);
                    }
                }

                for (int i = 1; i < results.Count; i++)
                {
                    var result = results[i];

                    System.Type type = null;

                    foreach (var row in result.Rows)
                    {
                        // The kind is fixed by the first row that matches a marker column and is
                        // then reused for the rest of the set. A row that matches nothing leaves
                        // it null, so that row is skipped and the next row is tested again.
                        if (type == null)
                        {
                            // Marker columns are tested in a fixed order; optionitemid comes
                            // before optionid, so a row that has both is read as an OptionItem.
                            if (row.ContainsKey("forceoutid"))
                            {
                                type = typeof(ForceOut);
                            }
                            else if (row.ContainsKey("historyid"))
                            {
                                type = typeof(History);
                            }
                            else if (row.ContainsKey("optionitemid"))
                            {
                                type = typeof(OptionItem);
                            }
                            else if (row.ContainsKey("optionid"))
                            {
                                type = typeof(Option);
                            }
                            else if (row.ContainsKey("imageid"))
                            {
                                type = typeof(Image);
                            }
                            else if (row.ContainsKey("complementid"))
                            {
                                type = typeof(Complement);
                            }
                            else if (row.ContainsKey("componentid"))
                            {
                                type = typeof(Component);
                            }
                            else if (row.ContainsKey("qtybreakid"))
                            {
                                type = typeof(QuantityBreak);
                            }
                            else
                            {
                                type = null;
                            }
                        }

                        if (type != null)
                        {
                            object child = null;

                            if (type == typeof(ForceOut))
                            {
                                child = new ForceOut(row);
                            }
                            else if (type == typeof(History))
                            {
                                child = new History(row);
                            }
                            else if (type == typeof(OptionItem))
                            {
                                child = new OptionItem(row);
                            }
                            else if (type == typeof(Option))
                            {
                                child = new Option(row);
                            }
                            else if (type == typeof(Image))
                            {
                                child = new Image(row);
                            }
                            else if (type == typeof(Complement))
                            {
                                child = new Complement(row);
                            }
                            else if (type == typeof(Component))
                            {
                                child = new Component(row);
                            }
                            else if (type == typeof(QuantityBreak))
                            {
                                child = new QuantityBreak(row);
                            }

                            // Child rows whose itemid matches no indexed item are dropped without
                            // notice.
                            string itemPointer = Change.ToString(row, "itemid");

                            ItemDetail itemDetail = null;

                            if (temp.TryGetValue(itemPointer, out itemDetail))
                            {
                                itemDetail.AddChild(child, type);
                            }
                        }
                    }
                }

                // A first result set with no rows still yields an empty list rather than null.
                if (itemDetails == null)
                {
                    itemDetails = new List<ItemDetail>();
                }

                // Serialization runs only after every result set has been merged, so each item's
                // children are complete.
                foreach (var itemDetail in itemDetails)
                {
                    itemDetail.SerializeChildren();
                }

                response.ItemDetails = itemDetails;
            }
            else
            {
                // Reached only when no result sets came back at all; ItemDetails stays unset and
                // the status reports NotFound.
                response.Status = Status.NotFound;
            }

            return response;
        }
    }
}
