namespace Shared.Ordering.Filters
{
    /// <summary>
    /// One choice of a check-in filter; items whose CheckInFilter equals Abbrev belong to it, and
    /// "*" takes every item.
    /// </summary>
    public class CheckInFilterItem
    {
        public string Abbrev { get; set; }
        public string Description { get; set; }
    }
}
