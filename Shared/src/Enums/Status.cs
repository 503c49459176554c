/*
 * Outcome levels; None is the zero default, ahead of Success, Warning and Failed.
 */
namespace Shared.Enums
{
    public enum Status
    {
        None,
        Success,
        Warning,
        Failed
    }
}
