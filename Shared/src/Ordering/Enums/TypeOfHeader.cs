/*
 * Header kinds; Unknown is the zero default, and the other eleven kinds follow in declaration
 * order.
 */
namespace Shared.Ordering.Enums
{
    public enum TypeOfHeader
    {
        Unknown,
        Order,
        AR,
        Browse,
        Par,
        ParBuild,
        ParMultipleQty,
        ParPercent,
        MultipleQty,
        CheckIn,
        Survey,
        Receiving
    }
}
