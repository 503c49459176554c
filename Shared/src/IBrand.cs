/*
 * Defines the branding for one client build: names, splash and tap-to-start texts and logos,
 * AppCenter keys per platform, help and service URLs, and switches for iOS printing and procedure
 * colors and logo. ApplyResources is the one action apart from the logo getters.
 */
using Xamarin.Forms;

namespace Shared
{
    public interface IBrand
    {
        string ClientName { get; }
        
        string CustomSplashText { get; }
        string SupplierCode { get; }

        void ApplyResources();

        ImageSource GetLogo();
        ImageSource GetTapToStartLogo();

        string AppCenterKeyAndroid { get; }
        string AppCenterKeyIOS { get; }
        string AppCenterKeyUWP { get; }

        bool HasTapToStartText { get; }
        string TapHereToStartText { get; }

        bool AllowIOSPrinting { get; }

        string DefaultHelpURL { get; }
        string ServiceURL { get; }

        bool UseProcedureBackgroundColors { get; }
        bool UseProcedureLogo { get; }
    }
}
