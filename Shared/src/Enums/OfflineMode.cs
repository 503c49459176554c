/*
 * Four offline-mode settings; none has an explicit value, so they number 0 to 3.
 */
namespace Shared.Enums
{
    public enum OfflineMode
    {
        ALWAYS,
        TOGGLE,
        NEVER,
        ONLY
    }
}
