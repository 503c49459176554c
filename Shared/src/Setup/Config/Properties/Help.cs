namespace Shared.Setup.Config.Properties
{

    /// <summary>
    /// A help entry of the configuration, listed in the slide-out help and opened by its link.
    /// </summary>
    public class Help
    {
        public string Description { get; set; }
        public string Link { get; set; }
    }

}
