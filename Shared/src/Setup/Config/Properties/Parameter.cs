namespace Shared.Setup.Config.Properties
{

    /// <summary>
    /// A configuration parameter; keys are matched without case.
    /// </summary>
    public class Parameter
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

}
