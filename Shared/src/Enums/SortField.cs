/*
 * Fields available for sorting, with Item as the zero default value.
 */
namespace Shared.Enums
{
    public enum SortField
    {
        Item,
        Quantity,
        Description,
        Modified
    }
}
