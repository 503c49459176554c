using Shared.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Shared.Setup.Config
{

    /// <summary>
    /// The device's user, sent with every server request. Properties hold the answers given during
    /// activation and the user information returned with the configuration.
    /// </summary>
    public class User
    {
        public string SupplierCode { get; set; }
        public string DeviceId { get; set; } = DependencyService.Get<IDevice>().DeviceId;
        public string InstallId { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// The client application the brand names: BrandImperial gives "Imperial".
        /// </summary>
        public string Application { get; set; } = App.Brand?.GetType().Name.Replace("Brand", "");
        /// <summary>
        /// The app version that last wrote these settings; SettingsUpdateMapper brings it up to date.
        /// </summary>
        public string Version { get; set; } = DependencyService.Get<IDevice>().Version;
        public List<UserProperty> Properties { get; set; } = new List<UserProperty>();

        /// <summary>
        /// Stores an activation answer under its key, replacing an earlier answer to the same
        /// prompt, and returns the property so callers can add to it.
        /// </summary>
        public UserProperty SetProperty(string description, string key, string value)
        {
            UserProperty property = Properties.FirstOrDefault(x => x.Key == key);
            if (property == null)
            {
                property = new UserProperty { Key = key };
                Properties.Add(property);
            }

            property.Description = description;
            property.Value = value;
            return property;
        }
    }

}
