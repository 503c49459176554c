/*
 * Dashes go after the third and sixth characters of RandomIdGenerator.GetBase36(9).
 */
namespace Shared.Helpers.Ordering
{
    public class IdGenerator
    {
        public static string CreateHumanReadable()
        {
            return RandomIdGenerator.GetBase36(9).Insert(3, "-").Insert(7, "-");
        }
    }
}
