using System.Collections.Generic;
using Shared.Converters;

namespace Shared.Ordering.Auxiliary
{
    /// <summary>
    /// The heading of a set of categories returned together.
    /// </summary>
    public class CategorySet
    {
        public CategorySet()
        {
        }

        public CategorySet(Dictionary<string, object> row)
        {
            Description = Change.ToString(row, "description");
        }

        public string Description { get; set; }
    }
}
