using Shared.Setup;

namespace Shared.Scanners.Scandit.Models
{
    /// <summary>
    /// The Scandit engine's shared set-up, made once from the licence key in the settings. Reset
    /// drops it, so the next scanner is set up again from the settings then in force (a new user
    /// configuration may bring another key).
    /// </summary>
    public class ScannerModel
    {
        private static ScannerModel instance;

        public static ScannerModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ScannerModel(new SettingsReader(Settings.Instance).ScanEngineLicenseKey);
                }
                return instance;
            }
        }

        public string LicenseKey { get; private set; }

        private ScannerModel(string licenseKey)
        {
            LicenseKey = licenseKey;
        }

        public static void Reset()
        {
            instance = null;
        }
    }
}
