/*
 * Runs the offline item browse query against local SQLite and assembles a browse response from
 * several result sets. The first set holds the items themselves. Each later set is classified from
 * the key columns of its rows, and its rows are either collected as browse filters, sorts and
 * parameters or attached as children to the item named in their itemid column. Once all sets are
 * read, every item serializes its children, and the items and the three collections are packed
 * into one BrowsableItems on the response.
 */
using AirServices.DTO.Requests;
using AirServices.DTO.Responses;
using Shared.Ordering.Auxiliary;
using Type = System.Type;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Serializers;
using Shared.WebApi.Objects;
using Shared.WebApi.Offline.DB;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.WebApi.Offline
{
    public class OfflineProcedureBrowse : SQLiteProcedure
    {
        #region Constructors and Destructors

        public OfflineProcedureBrowse() : base("item_browse", true)
        {
        }

        #endregion

        #region Methods

        public async Task<ItemBrowseResponse> Execute(ItemBrowseRequest request)
        {
            ItemBrowseResponse response = new ItemBrowseResponse();
            List<ClientOfflineProperty> properties = new List<ClientOfflineProperty>()
            {
                new ClientOfflineProperty("@user", JSON.Serialize(request.User)),
                new ClientOfflineProperty("@customers", JSON.Serialize(request.Customers)),
                new ClientOfflineProperty("@ordertype", JSON.Serialize(request.OrderTypes)),
				new ClientOfflineProperty("@filter", JSON.Serialize(request.Parameters))
			};
			BrowsableItems browsableItems = new BrowsableItems();
			ItemBrowseParameters itemBrowseParameters = new ItemBrowseParameters();
			ItemBrowseFilters itemBrowseFilters = new ItemBrowseFilters();
			ItemBrowseSorts itemBrowseSorts = new ItemBrowseSorts();

			List<SQLiteResult> results = this.Execute(request.User, properties);
            List<ItemDetail> items = null;
            if (results.Count > 0)
            {
                // Maps each item lookup id to its item. It is used to drop duplicate item rows,
                // where the first row for an id wins, and later to find the parent item of each
                // child row.
                Dictionary<string, ItemDetail> itemsById = new Dictionary<string, ItemDetail>();
                //for each result set...
                foreach (var row in results[0].Rows)
                {
                    // The list is created lazily, so it stays null when the first set has no rows,
                    // until the fallback further down replaces it.
                    if (items == null)
                    {
                        items = new List<ItemDetail>();
                    }
                    var item = new ItemDetail(row);
                    if (!itemsById.ContainsKey(item.ItemLookupId))
                    {
                        items.Add(item);
                        itemsById.Add(item.ItemLookupId, item);
                    }
                }

                // Each set after the first gets its own type, which starts as null. It is worked
                // out from the first row that carries one of the known keys, and is then reused
                // for every later row of that set without checking their columns.
                for (int i = 1; i < results.Count; i++)
                {
                    SQLiteResult result = results[i];
                    Type type = null;
                    foreach (var row in result.Rows)
                    {
                        if (type == null)
                        {
							// The checks run in this order and the first matching key wins. So a
							// row carrying both optionitemid and optionid is taken as an
							// OptionItem, and a row with forceoutid plus any other key is taken as
							// a ForceOut.
							if (row.ContainsKey("forceoutid"))
							{
								type = typeof(ForceOut);
							} else
							if (row.ContainsKey("historyid"))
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
								type = typeof(Ordering.Elements.Auxiliary.Image);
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
							} else
							if (row.ContainsKey("offlinefilterid"))
							{
								type = typeof(ItemBrowseFilter);
							}
							else if (row.ContainsKey("offlinesortid"))
							{
								type = typeof(ItemBrowseSort);
							}
							else if (row.ContainsKey("offlineparamid"))
							{
								type = typeof(ItemBrowseParameter);
							}
							else if (row.ContainsKey("configid"))
							{
								// A configid row, or a row with none of the keys, leaves type
								// null. That row is skipped, and the next row of the same set is
								// examined afresh.
								type = null;
							}
							else
							{
								type = null;
							}
						}
                        if (type != null)
                        {
							// Filter, sort and parameter rows are not tied to any item, so they go
							// into the response-wide collections instead.
							if (type == typeof(ItemBrowseFilter))
							{
								itemBrowseFilters.Collection.Add(new WebApi.Objects.ItemBrowseFilter(row));
							}
							else
							if (type == typeof(ItemBrowseSort))
							{
								itemBrowseSorts.Collection.Add(new WebApi.Objects.ItemBrowseSort(row));
							}
							else
							if (type == typeof(ItemBrowseParameter))
							{
								itemBrowseParameters.Collection.Add(new WebApi.Objects.ItemBrowseParameter(row));
							}
							else
							{ 
								object subItem = null;
								if (type == typeof(ForceOut))
								{
									subItem = new ForceOut(row);
								}
								else if (type == typeof(History))
								{
									subItem = new History(row);
								}
								else if (type == typeof(OptionItem))
								{
									subItem = new OptionItem(row);
								}
								else if (type == typeof(Option))
								{
									subItem = new Option(row);
								}
								else if (type == typeof(Ordering.Elements.Auxiliary.Image))
								{
									subItem = new Ordering.Elements.Auxiliary.Image(row);
								}
								else if (type == typeof(Complement))
								{
									subItem = new Complement(row);
								}
								else if (type == typeof(Component))
								{
									subItem = new Component(row);
								}
								else if (type == typeof(QuantityBreak))
								{
									subItem = new QuantityBreak(row);
								}
								// Child rows find their parent through the itemid column. A row
								// whose id matches no item from the first set is dropped without
								// any error.
								string itemLookupId = Shared.Converters.Change.ToString(row, "itemid");
								ItemDetail? itemDetail = null;
								if (itemsById.TryGetValue(itemLookupId, out itemDetail))
								{
									// The child object is handed over together with its Type, so
									// ItemDetail receives both the object and which kind it is.
									itemDetail.AddChild(subItem, type);
								}
							}
						}
                    }
                }

                // Guarantees a non-null item list when the first set had no rows, so both the
                // serialize loop and the response get a list.
                items ??= new List<ItemDetail>();
                foreach (var currItem in items)
                {
                    // Runs only after every result set has been attached, so each item serializes
                    // its complete set of children.
                    currItem.SerializeChildren();
                }

				browsableItems.Items = items;
				browsableItems.Parameters = itemBrowseParameters;
				browsableItems.Filters = itemBrowseFilters;
				browsableItems.Sorts = itemBrowseSorts;
				response.BrowsableItems = browsableItems;
			}
            else
            {
                // An empty list of result sets is the only failure case here. Status is set to 0,
                // and BrowsableItems is not assigned.
                response.Status = 0;
            }

            return response;
        }
        #endregion
    }
}
