namespace Shared.Legacy.Objects
{
    /// <summary>
    /// A choice of a list prompt; Abbrev is the answer stored.
    /// </summary>
    public class ActivatePromptItem
    {
        public string Abbrev { get; set; }
        public string Description { get; set; }
    }
}
