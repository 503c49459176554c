// Phone stand-in: the handset's facts (IDevice): Android 10 (SDK 29), a 1080x1920 screen at density 1,
// a device id kept in the data folder, and the store's version check.
using System;
using System.IO;
using System.Threading.Tasks;
using Shared.ServiceInterfaces;
using Shared.Setup.Config;

namespace Phone
{
    public sealed class PhoneDevice : IDevice
    {
        public static string InstalledVersion { get; set; } = "1.0.0";
        public static string StoreVersion { get; set; }
        public static bool UpdatePageShown { get; set; }

        internal static void Reset() { InstalledVersion = "1.0.0"; StoreVersion = null; UpdatePageShown = false; }

        public string Version => InstalledVersion;
        public int Major => Part(0);
        public int Minor => Part(1);
        public int Build => Part(2);
        public object AppContext => null;
        public int SDK => 29;
        public int DisplayWidth => 1080;
        public int DisplayHeight => 1920;
        public int AbsoluteWidth => 1080;
        public int AbsoluteHeight => 1920;
        public float Density => 1f;
        public float ScaledDensity => 1f;
        public string CarrierName => "Android";

        public string DeviceId
        {
            get
            {
                var file = Path.Combine(Platform.DataFolder, "device-id.txt");
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16));
                return File.ReadAllText(file).Trim();
            }
        }

        // The store's latest version: StoreVersion when a test publishes one, else the installed version.
        public Task<DeviceVersionInfo> GetLatestVersion()
        {
            var latest = StoreVersion ?? InstalledVersion;
            return Task.FromResult(new DeviceVersionInfo
            {
                IsNewVersionAvailable = System.Version.Parse(latest) > System.Version.Parse(InstalledVersion),
                FullVersion = latest
            });
        }

        public void ShowUpdatePage() => UpdatePageShown = true;

        int Part(int index)
        {
            var parts = InstalledVersion.Split('.');
            return index < parts.Length && int.TryParse(parts[index], out var n) ? n : 0;
        }
    }
}
