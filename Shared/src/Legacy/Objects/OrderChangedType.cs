/*
 * Kinds of change to an order, with None as the zero default.
 */
namespace Shared.Legacy.Objects
{
    public enum OrderChangedType
    {
        None,
        Addition,
        Removal,
        Change
    }
}
