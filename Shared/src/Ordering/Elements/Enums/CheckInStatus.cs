/*
 * Check-in statuses; UNKNOWN is the zero default, and UNDER, RIGHTON, OVER follow in that order.
 */
namespace Shared.Ordering.Elements.Enums
{
    public enum CheckInStatus
    {
        UNKNOWN,
        OFFLIST,
        SHIPPED,
        UNDER,
        RIGHTON,
        OVER,
    }
}
