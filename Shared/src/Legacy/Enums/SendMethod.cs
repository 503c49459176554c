/*
 * Two legacy send methods, with BATCH as the zero default, then FINALIZE.
 */
namespace Shared.Legacy.Enums
{
    public enum SendMethod
    {
        BATCH,
        FINALIZE
    }
}
