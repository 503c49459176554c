using System.Collections.Generic;
using Shared.Converters;

namespace Shared.Ordering.Auxiliary
{
    /// <summary>
    /// A list (category) of items. A category either has subcategories, leads to a browse screen
    /// or leads to its item list.
    /// </summary>
    public class Category
    {
        public Category()
        {
        }

        public Category(string id)
        {
            ID = id;
        }

        public Category(Dictionary<string, object> row)
        {
            ID = Change.ToString(row, "id");
            Description = Change.ToString(row, "description");
            HasSubcategories = Change.ToBool(row, "hassubcategories");
            BrowseResults = Change.ToBool(row, "browseresults");
            IsSelectable = Change.ToBool(row, "isselectable");
            IsDeletable = Change.ToBool(row, "isdeletable");
        }

        public string ID { get; set; }
        public string Description { get; set; }
        public bool HasSubcategories { get; set; }
        public bool BrowseResults { get; set; }

        /// <summary>
        /// Whether the category can be ticked to add all its items, or swiped away (deleted on the
        /// server).
        /// </summary>
        public bool IsSelectable { get; set; }
        public bool IsDeletable { get; set; }
    }
}
