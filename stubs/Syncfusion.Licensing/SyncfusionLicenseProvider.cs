// Stand-in for Syncfusion.Licensing (not served here): registering a licence does nothing; no key is checked or made.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey) { }
    }
}
