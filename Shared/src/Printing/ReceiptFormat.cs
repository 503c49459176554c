using System.Collections.Generic;
using System.Linq;
using System.Text;
using Shared.Converters;
using Shared.Helpers.Printing;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers;

namespace Shared.Printing
{
    /// <summary>
    /// A receipt template. Variables outside the {items}...{/items} block read the order, e.g.
    /// {Key} or {ConfirmationNumber}; the block is repeated for each line that may print on a
    /// receipt, with variables read from the item.
    /// </summary>
    public class ReceiptFormat : Ordering.Formats.Format
    {
        private const string itemsStart = "{items}";
        private const string itemsEnd = "{/items}";

        public ReceiptFormat()
        {
        }

        public ReceiptFormat(Dictionary<string, object> row)
        {
            Name = Change.ToString(row, "name");
            Format = Change.ToString(row, "format");
        }

        public string Name { get; set; }
        public string Format { get; set; }

        private string itemTemplate
        {
            get
            {
                string format = Format ?? "";
                int start = format.IndexOf(itemsStart);
                int end = format.IndexOf(itemsEnd);
                if (start < 0 || end < start) return format;
                return format.Substring(start + itemsStart.Length, end - start - itemsStart.Length);
            }
        }

        /// <summary>
        /// The line block filled for one item.
        /// </summary>
        public string Construct(Item item)
        {
            return LabelFormat.Fill(itemTemplate, item);
        }

        public string Construct(Order order, List<Item> items = null)
        {
            string format = Format ?? "";
            int start = format.IndexOf(itemsStart);
            int end = format.IndexOf(itemsEnd);
            if (start < 0 || end < start) return LabelFormat.Fill(format, order);

            StringBuilder lines = new StringBuilder();
            foreach (Item item in (items ?? order.All()).Where(x => new PrintHelper(x).CanPrintOnReceipt()))
            {
                lines.Append(Construct(item));
            }

            return LabelFormat.Fill(format.Substring(0, start), order) + lines + LabelFormat.Fill(format.Substring(end + itemsEnd.Length), order);
        }
    }
}
