using System.Collections.Generic;
using Shared.Converters;

namespace Shared.Ordering.Auxiliary
{
    /// <summary>
    /// A key/value setting of an order; ParameterReader gives typed access to a list of them.
    /// </summary>
    public class Parameter
    {
        public Parameter()
        {
        }

        public Parameter(Dictionary<string, object> row)
        {
            Key = Change.ToString(row, "key");
            Value = Change.ToString(row, "value");
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }
}
