/*
 * Same four names in the same order as Shared.Enums.OfflineMode, so the numbers match.
 */
namespace Shared.Legacy.Enums
{
    public enum OfflineMode
    {
        ALWAYS,
        TOGGLE,
        NEVER,
        ONLY
    }
}
