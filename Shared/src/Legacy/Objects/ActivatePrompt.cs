using System.Collections.Generic;

namespace Shared.Legacy.Objects
{
    /// <summary>
    /// A question the server asks during activation. Type picks the page that asks it (list,
    /// checkbox, user, message, pdf, html, or text with email, phone and pass variants); the answer
    /// is stored in the user properties under Key.
    /// </summary>
    public class ActivatePrompt
    {
        public string Key { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public bool Required { get; set; }
        public string Url { get; set; }
        public List<ActivatePromptItem> PromptItems { get; set; } = new List<ActivatePromptItem>();
    }
}
