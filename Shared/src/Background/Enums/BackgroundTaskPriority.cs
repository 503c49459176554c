/*
 * Decides queue placement: a High task goes to the front on its first enqueue, and a Normal task
 * goes to the back.
 */
namespace Shared.Background.Enums
{
    public enum BackgroundTaskPriority
    {
        High = 0,
        Normal = 1
    }
}
