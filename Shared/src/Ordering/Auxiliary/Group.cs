using System.Collections.Generic;
using Shared.Converters;

namespace Shared.Ordering.Auxiliary
{
    /// <summary>
    /// A customer group; choosing one limits the customers offered next.
    /// </summary>
    public class Group
    {
        public Group()
        {
        }

        public Group(Dictionary<string, object> row)
        {
            ID = Change.ToString(row, "id");
            Description = Change.ToString(row, "description");
        }

        public string ID { get; set; }
        public string Description { get; set; }
    }
}
