using System.Collections.Generic;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers;

namespace Shared.Ordering.Formats
{
    /// <summary>
    /// A printer template (see Shared.Printing.LabelFormat and ReceiptFormat). Format is the raw
    /// template text; Construct fills it into the data sent to the printer.
    /// </summary>
    public interface Format
    {
        string Name { get; }
        string Format { get; }

        string Construct(Item item);

        /// <summary>
        /// With no items given, every printable line of the order is used.
        /// </summary>
        string Construct(Order order, List<Item> items = null);
    }
}
