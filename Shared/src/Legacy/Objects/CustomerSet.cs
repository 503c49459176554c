using Shared.Converters;
using System.Collections.Generic;

namespace Shared.Legacy.Objects
{
    /// <summary>
    /// How a customer list is shown: whether a single customer is still listed, and the hex
    /// colours of customers with and without an active order.
    /// </summary>
    public class CustomerSet
    {
        public CustomerSet()
        {
        }

        public CustomerSet(Dictionary<string, object> row)
        {
            AlwaysShowList = Change.ToBool(row, "alwaysshowlist");
            ActiveBackcolor = Change.ToString(row, "activebackcolor");
            DefaultBackcolor = Change.ToString(row, "defaultbackcolor");
        }

        public bool AlwaysShowList { get; set; }
        public string ActiveBackcolor { get; set; }
        public string DefaultBackcolor { get; set; }
    }
}
