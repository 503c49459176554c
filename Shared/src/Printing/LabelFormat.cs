using System.Collections.Generic;
using System.Linq;
using Shared.Helpers.Printing;
using Shared.Helpers.Reflection;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers;

namespace Shared.Printing
{
    /// <summary>
    /// A tag template. Every {variable} is replaced with the item's value read by property path
    /// (see Helpers.Reflection.Property), e.g. {Number}, {Details.Description},
    /// {PrintHelper.CurrentSRP}; an unknown variable becomes empty.
    /// </summary>
    public class LabelFormat : Ordering.Formats.Format
    {
        public string Name { get; set; }
        public string Format { get; set; }

        public string Construct(Item item)
        {
            return Fill(Format, item);
        }

        /// <summary>
        /// One tag after the other for every line that may print a tag.
        /// </summary>
        public string Construct(Order order, List<Item> items = null)
        {
            return string.Concat((items ?? order.All()).Where(x => new PrintHelper(x).CanPrintTag()).Select(Construct));
        }

        /// <summary>
        /// Replaces each {variable} of the template with its value read from source.
        /// </summary>
        public static string Fill(string template, object source)
        {
            string output = template ?? "";
            int start = output.IndexOf('{');
            while (start > -1)
            {
                int end = output.IndexOf('}', start);
                if (end < 0) break;

                object value;
                Property.TryGetVariableValue(output.Substring(start + 1, end - start - 1), source, out value);
                string text = value?.ToString() ?? "";

                output = output.Substring(0, start) + text + output.Substring(end + 1);
                start = output.IndexOf('{', start + text.Length);
            }
            return output;
        }
    }
}
