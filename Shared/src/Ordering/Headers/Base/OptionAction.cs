using System.Collections.Generic;

namespace Shared.Ordering.Headers.Base
{
    /// <summary>
    /// What to do after the user answers an alert: Action is "send", "exit", "cart", "dashboard" or
    /// "items" (with the category IDs in Properties); Bypass lets the next send go past the alert.
    /// </summary>
    public class OptionAction
    {
        public string Action { get; set; } = "";
        public List<string> Properties { get; set; } = new List<string>();
        public bool Bypass { get; set; }
    }
}
