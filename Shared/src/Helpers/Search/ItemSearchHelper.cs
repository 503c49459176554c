using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;

namespace Shared.Helpers.Search
{
    /// <summary>
    /// Matches entered text against an item: an empty text matches everything; otherwise the item
    /// number or a UPC equal to it, a stored search key, or the number or description containing
    /// it, ignoring case.
    /// </summary>
    public class ItemSearchHelper
    {
        public bool IsMatch(Item item, string value)
        {
            if (string.IsNullOrEmpty(value)) return true;
            if (contains(item.Number, value) || item.ContainsSearchKey(value)) return true;
            return item.Details != null && IsMatch(item.Details, value);
        }

        public bool IsMatch(ItemDetail detail, string value)
        {
            if (string.IsNullOrEmpty(value)) return true;
            if (detail.UPC1 == value || detail.UPC2 == value || detail.UPC3 == value || detail.UPC4 == value) return true;
            return contains(detail.Number, value) || contains(detail.Description, value);
        }

        private bool contains(string text, string value)
        {
            return text != null && text.ToLower().Contains(value.ToLower());
        }
    }
}
