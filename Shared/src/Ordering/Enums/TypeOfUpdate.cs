/*
 * Update kinds: None as the zero default, then Add, Remove and Change.
 */
namespace Shared.Ordering.Enums
{
    public enum TypeOfUpdate
    {
        None,
        Add,
        Remove,
        Change
    }
}
