/*
 * Sort direction choices; Descending comes first, so it is the zero default.
 */
namespace Shared.Enums
{
    public enum SortDirection
    {
        Descending,
        Ascending
    }
}
