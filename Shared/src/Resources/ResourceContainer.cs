using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace Shared.Resources
{
    /// <summary>
    /// The app's resources (colours, texts) that App.xaml defines and the brand and settings
    /// override. Set changes the dictionary itself, so DynamicResource users follow.
    /// </summary>
    public static class ResourceContainer
    {
        private const string imagePrefix = "Shared.Resources.Images.";

        private static ResourceDictionary resources;

        /// <summary>
        /// Until Init runs, the current application's resources are used.
        /// </summary>
        private static ResourceDictionary current => resources ?? Application.Current?.Resources;

        public static void Init(ResourceDictionary resources)
        {
            ResourceContainer.resources = resources;
        }

        /// <summary>
        /// The default of T when the key is missing or holds another type.
        /// </summary>
        public static T Get<T>(string key)
        {
            if (current != null && current.TryGetValue(key, out object value) && value is T result)
            {
                return result;
            }
            return default(T);
        }

        public static void Set(string key, object value)
        {
            current[key] = value;
        }

        /// <summary>
        /// Whether an image of that file name is embedded under Shared.Resources.Images.
        /// </summary>
        public static bool ImageResourceExists(string fileName)
        {
            return ImageResourceNames().Contains(fileName);
        }

        /// <summary>
        /// File names (such as "cart.png") of the images embedded under Shared.Resources.Images.
        /// </summary>
        internal static string[] ImageResourceNames()
        {
            return typeof(ResourceContainer).GetTypeInfo().Assembly.GetManifestResourceNames()
                .Where(x => x.StartsWith(imagePrefix))
                .Select(x => x.Substring(imagePrefix.Length))
                .ToArray();
        }
    }
}
