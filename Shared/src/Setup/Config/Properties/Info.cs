namespace Shared.Setup.Config.Properties
{

    /// <summary>
    /// A user information entry of the server configuration, merged into the user properties.
    /// </summary>
    public class Info
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

}
