using Shared.Converters;
using System.Collections.Generic;

namespace Shared.Legacy.Objects
{
    /// <summary>
    /// The heading of a customer group list.
    /// </summary>
    public class GroupSet
    {
        public GroupSet()
        {
        }

        public GroupSet(Dictionary<string, object> row)
        {
            Description = Change.ToString(row, "description");
        }

        public string Description { get; set; }
    }
}
