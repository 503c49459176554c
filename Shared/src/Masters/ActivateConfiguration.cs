using Shared.Converters;
using Shared.Setup.Config.Properties;
using System.Collections.Generic;
using System.Linq;

namespace Shared.Masters
{

    /// <summary>
    /// The configuration the server returns at activation and kept in the settings. Keys of
    /// parameters and assets are matched without case.
    /// </summary>
    public class ActivateConfiguration
    {
        public List<Parameter> Parameters { get; set; } = new List<Parameter>();
        public List<Asset> Assets { get; set; } = new List<Asset>();
        public List<Help> Help { get; set; } = new List<Help>();
        public List<Info> UserInfo { get; set; } = new List<Info>();

        public bool HasParameter(string key)
        {
            return findParameter(key) != null;
        }

        /// <summary>
        /// Null when the key is missing.
        /// </summary>
        public string GetString(string key)
        {
            return findParameter(key)?.Value;
        }

        public bool GetBool(string key)
        {
            return GetString(key).ToBool();
        }

        public int GetInt32(string key)
        {
            return GetString(key).ToInt32();
        }

        public bool HasAsset(string key)
        {
            return findAsset(key) != null;
        }

        /// <summary>
        /// Where the asset was saved in the app folder, or null when the key is missing.
        /// </summary>
        public string GetAssetPath(string key)
        {
            return findAsset(key)?.FilePath;
        }

        private Parameter findParameter(string key)
        {
            return Parameters.FirstOrDefault(x => x.Key.ToLower() == key.ToLower());
        }

        private Asset findAsset(string key)
        {
            return Assets.FirstOrDefault(x => x.Key.ToLower() == key.ToLower());
        }
    }

}
