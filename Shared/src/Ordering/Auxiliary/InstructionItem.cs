using System.Collections.Generic;
using Newtonsoft.Json;
using Shared.Converters;

namespace Shared.Ordering.Auxiliary
{
    /// <summary>
    /// One choice of a list instruction; the instruction stores the chosen Abbrev as its value.
    /// </summary>
    public class InstructionItem
    {
        public InstructionItem()
        {
        }

        public InstructionItem(Dictionary<string, object> row)
        {
            ParentKey = Change.ToString(row, "parentkey");
            Abbrev = Change.ToString(row, "abbrev");
            Description = Change.ToString(row, "description");
        }

        /// <summary>
        /// Key of the instruction the item belongs to.
        /// </summary>
        public string ParentKey { get; set; }
        public string Abbrev { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Marks the current choice on a list screen; not kept with the instruction.
        /// </summary>
        [JsonIgnore]
        public bool Selected { get; set; }
    }
}
