using System.Linq;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Headers;

namespace Shared.Ordering.Elements.Helpers
{
    /// <summary>
    /// Folds a freshly looked-up item into a line already on the order for the same item number,
    /// so a code that resolves to an existing item does not make a second line.
    /// </summary>
    public class MergeHelper
    {
        private Order order;
        private Item item;

        public MergeHelper(Order order, Item item)
        {
            this.order = order;
            this.item = item;
        }

        /// <summary>
        /// Another live line with the detail's number, or null when none exists or the order
        /// allows several lines per item.
        /// </summary>
        public Item ItemToMergeWith(ItemDetail detail)
        {
            if (order.ParameterReader.AllowMultipleItemInstances) return null;

            return order.All().FirstOrDefault(x => x != item && !x.Deleted && x.Number == detail.Number);
        }

        /// <summary>
        /// Adds this line's quantity and search keys to the existing line and deletes this line.
        /// </summary>
        public void Merge(Item existingItem)
        {
            existingItem.Qty += item.Qty;
            existingItem.AddSearchKey(item.Number);
            existingItem.Save(true);

            order.Remove(item);
            item.Deleted = true;
            item.Qty = 0;
            item.Save(true);

            order.NotifyItemDeleted(item);
            order.NotifyItemModified(existingItem);
        }
    }
}
