using System;
using System.Linq;

namespace Shared.Resources
{
    /// <summary>
    /// Maps an icon name of older configurations, written without extension ("cart"), to the file
    /// name of the embedded image ("cart.png").
    /// </summary>
    public static class LegacyImageLookup
    {
        /// <summary>
        /// The embedded image whose name without extension matches the key in any case; the key
        /// in lower case with ".png" when none does.
        /// </summary>
        public static string Get(string key)
        {
            string fileName = ResourceContainer.ImageResourceNames()
                .FirstOrDefault(x => string.Equals(System.IO.Path.GetFileNameWithoutExtension(x), key, StringComparison.OrdinalIgnoreCase));

            return fileName ?? key.ToLower() + ".png";
        }
    }
}
