/*
 * Static helpers that strip characters by plain string replacement; each calls Replace on its
 * input, so a null input throws.
 */
namespace Shared.WebApi.Offline
{
    public class StringCleaner
    {
        public static string MakeJsonOkay(string input)
        {
            // Removes real tab characters and the two-character text backslash-t; for example,
            // a\tb written literally becomes ab.
            return input.Replace("\t", "").Replace("\\t", "");
        }

        public static string RemoveSingleQuotes(string input)
        {
            return input.Replace("\'", "");
        }

        public static string RemoveReturns(string input)
        {
            return input.Replace("\n", "").Replace("\r", "");
        }

        public static string RemoveSpecials(string input)
        {
            return input.Replace("\\", "");
        }
    }
}
