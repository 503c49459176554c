/*
 * Supplies fixed branding values to the shared app: the client name, supplier code, per-platform
 * keys, start-screen text and flags, and procedure display switches. It also writes theme colors
 * into the application resources and provides the logo image.
 */
using Shared;
using Xamarin.Forms;

namespace BELLABEX
{
    public class BrandImperial : IBrand
    {
        public string ClientName => "CONTOSO";
        public string CustomSplashText { get => ""; }
        public string SupplierCode => "9110";

        public string AppCenterKeyAndroid => "<APPCENTER_KEY_ANDROID>";
        public string AppCenterKeyIOS => "<APPCENTER_KEY_IOS>";
        public string AppCenterKeyUWP => "";

        public bool HasTapToStartText => true;
        public string TapHereToStartText => "TAP HERE TO START";

        public bool AllowIOSPrinting => true;

        public string DefaultHelpURL => "";

        public string ServiceURL => "";

        public bool UseProcedureBackgroundColors => true;
        public bool UseProcedureLogo => false;
        

        /// <summary>
        /// Writes into the running application's resource dictionary, so Application.Current must
        /// already exist when this is called. Each assignment replaces any earlier value stored
        /// under the same key.
        /// </summary>
        public void ApplyResources()
        {
            Application.Current.Resources["clientName"] = ClientName;

            Application.Current.Resources["colorBackgroundLight"] = Color.FromHex("c0c0c0");
            Application.Current.Resources["colorBackgroundDark"] = Color.FromHex("2b4f79");

            Application.Current.Resources["fontLight"] = Color.FromHex("ffffff");
            Application.Current.Resources["fontDark"] = Color.FromHex("000000");
        }

        public ImageSource GetLogo()
        {
            // The name must match the image's embedded manifest resource path in this assembly, or
            // the image will not be found.
            return ImageSource.FromResource("BELLABEX.Resources.Images.logo.png");
        }

        public ImageSource GetTapToStartLogo()
        {
            return null;
        }
    }
}
