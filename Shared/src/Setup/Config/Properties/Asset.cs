using Shared.ServiceInterfaces;
using Xamarin.Forms;

namespace Shared.Setup.Config.Properties
{

    /// <summary>
    /// A file of the configuration: Value is its address, FileName the name AssetHelper saved it
    /// under in the app folder.
    /// </summary>
    public class Asset
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public string FileName { get; set; }

        public string FilePath
        {
            get { return DependencyService.Get<IFileSystem>().Path + "/" + FileName; }
        }
    }

}
