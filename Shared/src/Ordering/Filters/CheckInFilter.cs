using System.Collections.Generic;

namespace Shared.Ordering.Filters
{
    /// <summary>
    /// One level of check-in filtering (for example the packages of a shipment). The chosen
    /// item's Abbrev goes back to the server in Value to get the next level.
    /// </summary>
    public class CheckInFilter
    {
        public string Description { get; set; }
        public string Value { get; set; }
        public List<CheckInFilterItem> Items { get; set; } = new List<CheckInFilterItem>();
    }
}
