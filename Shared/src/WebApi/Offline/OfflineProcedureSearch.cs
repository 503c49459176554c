/*
 * Runs the "item_search" procedure for an ItemSearchRequest and assembles distinct ItemDetail
 * objects with their children, plus an optional ItemSetDisplay. The request's filter and search
 * value are bound as extra parameters. The first result set yields items, deduplicated by
 * ItemLookupId, and every later set yields children of one kind, linked back through itemid. A row
 * with a configid column in a later set becomes the ItemSetDisplay instead of a child. After
 * merging, each item serializes its children; an empty result list marks the response NotFound.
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
    public class OfflineProcedureSearch : SQLiteProcedure
    {
        public OfflineProcedureSearch
        (
        ) : base
        (
            "item_search",
            true
        )
        {
        }

        public async Task<ItemSearchResponseRev> Execute
        (
            ItemSearchRequest request
        )
        {
            var response = new ItemSearchResponseRev();

            // User, customers and order types travel as JSON text; the filter and search value are
            // appended below.
            List<ClientOfflineProperty> properties = new List<ClientOfflineProperty>
            {
                new ClientOfflineProperty("@user", JSON.Serialize(request.User)),
                new ClientOfflineProperty("@customers", JSON.Serialize(request.Customers)),
                new ClientOfflineProperty("@ordertype", JSON.Serialize(request.OrderTypes)),
            };

            // When the serialized filter is empty or the JSON literal null, an empty JSON array is
            // bound instead.
            string filter = JSON.Serialize(request.Filter);

            if (string.IsNullOrEmpty(filter) || filter == "null")
            {
                filter = "[]";
            }

            properties.Add(new ClientOfflineProperty("@filter", filter));
            properties.Add(new ClientOfflineProperty("@searchvalue", request.Value));

            ItemSetDisplay itemSetDisplay = null;
            List<ItemDetail> itemDetails = null;

            // Result sets arrive in procedure order. Set 0 must hold the items, because every
            // later set is resolved against it.
            List<SQLiteResult> results = Execute(request.User, properties);

            if (results.Count > 0)
            {
                // Maps ItemLookupId to its item so child rows can be routed. A repeated id is
                // skipped entirely, so the returned list holds one item per id, taken from the
                // first row seen.
                Dictionary<string, ItemDetail> temp = new Dictionary<string, ItemDetail>();

                foreach (var row in results[0].Rows)
                {
                    if (itemDetails == null)
                    {
                        itemDetails = new List<ItemDetail>();
                    }

                    ItemDetail itemDetail = new ItemDetail(row);

                    if (!temp.ContainsKey(itemDetail.ItemLookupId))
                    {
                        itemDetails.Add(itemDetail);
                        temp.Add(itemDetail.ItemLookupId, itemDetail);
                    }
                }

                for (int i = 1; i < results.Count; i++)
                {
                    var result = results[i];

                    System.Type type = null;

                    // The kind of a set is taken from the first row that matches a marker column
                    // and reused for the remaining rows. optionitemid is tested before optionid,
                    // so a row with both columns is read as an OptionItem.
                    foreach (var row in result.Rows)
                    {
                        if (type == null)
                        {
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
                            else if (row.ContainsKey("configid"))
                            {
                                // A configid row produces the ItemSetDisplay, not a child. Type
                                // stays null, so every following row in the set is classified
                                // afresh, and a later configid row replaces the earlier display.
                                itemSetDisplay = new ItemSetDisplay(row);
                                type = null;
                            }
                            else
                            {
                                // A row matching no marker is skipped, and the next row is tested
                                // again.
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

                            // Children whose itemid matches no collected item are discarded.
                            string itemPointer = Change.ToString(row, "itemid");

                            ItemDetail itemDetail = null;

                            if (temp.TryGetValue(itemPointer, out itemDetail))
                            {
                                itemDetail.AddChild(child, type);
                            }
                        }
                    }
                }

                // If there are no item rows, the result is still an empty list, never null, as
                // long as any result set exists.
                if (itemDetails == null)
                {
                    itemDetails = new List<ItemDetail>();
                }

                // Runs after all sets are merged, so each item serializes its full set of
                // children.
                foreach (var itemDetail in itemDetails)
                {
                    itemDetail.SerializeChildren();
                }

                // Stays null when no configid row appeared in any later set.
                response.ItemSetDisplay = itemSetDisplay;
                response.ItemDetails = itemDetails;
            }
            else
            {
                // Only an empty result list reaches here; ItemDetails and ItemSetDisplay are then
                // left unset.
                response.Status = Status.NotFound;
            }

            return response;
        }
    }
}
