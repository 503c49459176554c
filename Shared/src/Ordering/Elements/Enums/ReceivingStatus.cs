/*
 * Receiving statuses; UNKNOWN is the zero default and is distinct from the explicit NONE value.
 */
namespace Shared.Ordering.Elements.Enums
{
    public enum ReceivingStatus
    {
        UNKNOWN,
        NONE,
        DELETED,
        DAMAGED,
        OVER,
        EXACT,
        UNDER
    }
}
