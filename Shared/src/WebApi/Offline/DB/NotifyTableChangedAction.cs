/*
 * Table change kinds: Insert, Update or Delete, with Insert as the zero default.
 */
namespace Shared.WebApi.Offline.DB
{
    public enum NotifyTableChangedAction
    {
        Insert,
        Update,
        Delete
    }
}
