namespace Shared.Setup.Config
{

    /// <summary>
    /// The latest published version, from the store or from the server.
    /// </summary>
    public class DeviceVersionInfo
    {
        public bool IsNewVersionAvailable { get; set; }
        public string FullVersion { get; set; }
    }

}
