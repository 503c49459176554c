/*
 * Chooses which item cell model to build for each item of one order, based on that order's
 * parameters. The ParameterReader is created once in the constructor from order.Parameters and
 * reused by every Create call, so all cells from one factory share the same tile type and header
 * type. A custom tile type takes precedence over the header type, and an unmatched header type
 * falls back to the plain ItemViewCellModel.
 */
using System;

using Shared.Delegates;
using Shared.Ordering.Enums;
using Shared.Ordering.Headers;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements;

namespace Shared.ViewCellModels.Items.Factories
{
    public class ItemViewCellModelFactory
    {
        Order order = null;
        ParameterReader reader = null;

        public ItemViewCellModelFactory(Order order)
        {
            this.order = order;
            reader = new ParameterReader(order.Parameters);
        }

        /// <summary>
        /// The checks run in order. A TypeOfTile of "custom", in any case, wins first; after that,
        /// each TypeOfHeader value maps to its own cell class. For example, a Par header with a
        /// non-custom tile yields ParItemViewCellModel. flagClicked goes to every constructor, and
        /// allowActionFlags is applied afterwards to whichever model was created.
        /// </summary>
        public ItemViewCellModel Create(Item item, Delegates.Delegates.OnItemTileActionClickedHandler flagClicked, bool allowActionFlags)
        {
            ItemViewCellModel itemViewCellModel = null;

            // TypeOfTile must be non-null, because ToLower is called on it.
            if(reader.TypeOfTile.ToLower() == "custom")
            {
                itemViewCellModel = new CustomItemViewCellModel(item, flagClicked);
            }
            else if (reader.TypeOfHeader == TypeOfHeader.ParMultipleQty)
            {
                itemViewCellModel = new ParItemMultipleViewCellModel(item, flagClicked);
            }
            else if (reader.TypeOfHeader == TypeOfHeader.MultipleQty)
            {
                itemViewCellModel = new MultipleQtyViewCellModel(item, flagClicked);
            }
            else if (reader.TypeOfHeader == TypeOfHeader.ParPercent)
            {
                itemViewCellModel = new ParItemPercentViewCellModel(item, flagClicked);
            }
            else if (reader.TypeOfHeader == TypeOfHeader.CheckIn)
            {
                itemViewCellModel = new CheckInItemViewCellModel(item, flagClicked);
            }
            else if (reader.TypeOfHeader == TypeOfHeader.Receiving)
            {
                itemViewCellModel = new ReceiveItemViewCellModel(item, flagClicked);
            }
            else if (reader.TypeOfHeader == TypeOfHeader.Par)
            {
                itemViewCellModel = new ParItemViewCellModel(item, flagClicked);
            }
            else if (reader.TypeOfHeader == TypeOfHeader.ParBuild)
            {
                itemViewCellModel = new ParBuildItemViewCellModel(item, flagClicked);
            }
            else
            {
                itemViewCellModel = new ItemViewCellModel(item, flagClicked);
            }

            itemViewCellModel.AllowActionFlags = allowActionFlags;

            return itemViewCellModel;
        }
    }
}
