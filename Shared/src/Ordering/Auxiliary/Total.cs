using System.Collections.Generic;
using Shared.Converters;

namespace Shared.Ordering.Auxiliary
{
    /// <summary>
    /// A total line: Label and Value are templates with placeholders, filled into DisplayLabel and
    /// DisplayValue by the total helper. Section is "general" or "group".
    /// </summary>
    public class Total
    {
        public Total()
        {
        }

        public Total(Dictionary<string, object> row)
        {
            Section = Change.ToString(row, "section");
            Label = Change.ToString(row, "label");
            Value = Change.ToString(row, "value");
            HideIfNoSRP = Change.ToBool(row, "hideifnosrp");
        }

        public string Section { get; set; }
        public string Label { get; set; }
        public string Value { get; set; }
        public bool HideIfNoSRP { get; set; }

        public string DisplayLabel { get; set; }
        public string DisplayValue { get; set; }
    }
}
