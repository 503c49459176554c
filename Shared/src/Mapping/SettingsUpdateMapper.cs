using Shared.ServiceInterfaces;
using Shared.Setup;
using Xamarin.Forms;

namespace Shared.Mapping
{
    /// <summary>
    /// Brings settings saved by an earlier app version up to the running one. The version that
    /// last wrote them is User.Version.
    /// </summary>
    public class SettingsUpdateMapper
    {
        private string runningVersion => DependencyService.Get<IDevice>().Version;

        /// <summary>
        /// Saving clears IsFirstRun, so it is false only for settings read from the file.
        /// </summary>
        private bool saved => !Settings.Instance.IsFirstRun;

        /// <summary>
        /// Settings saved by the running version exist, so nothing needs mapping.
        /// </summary>
        public bool NewSettingsExist => saved && Settings.Instance.User.Version == runningVersion;

        /// <summary>
        /// Settings saved by another version exist.
        /// </summary>
        public bool Required => saved && Settings.Instance.User.Version != runningVersion;

        /// <summary>
        /// Saves the settings again in the running version's form, which gives members added since
        /// then their defaults, and records the running version.
        /// </summary>
        public void Update()
        {
            Settings settings = Settings.Instance;
            settings.User.Version = runningVersion;
            settings.Save();
        }
    }
}
