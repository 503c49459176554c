using System.Collections.Generic;
using Newtonsoft.Json;
using Shared.Converters;
using Shared.Serializers;

namespace Shared.Ordering.Auxiliary
{
    /// <summary>
    /// A shortcut button on an order screen: Label is the caption, Action what it does ("lists",
    /// "items", "instructions", "home", ...), Parameters its settings as JSON.
    /// </summary>
    public class Shortcut
    {
        public class ShortcutParameter
        {
            /// <summary>
            /// Category IDs for "lists" and "items"; the last one is the category shown.
            /// </summary>
            public List<string> Category { get; set; } = new List<string>();

            /// <summary>
            /// Key of the instruction to open; empty opens the whole list.
            /// </summary>
            public string Instruction { get; set; }
        }

        public Shortcut()
        {
        }

        public Shortcut(Dictionary<string, object> row)
        {
            Label = Change.ToString(row, "label");
            Action = Change.ToString(row, "action");
            Parameters = Change.ToString(row, "parameters");
        }

        public string Label { get; set; }
        public string Action { get; set; } = "";

        private string parameters;
        private ShortcutParameter shortcutParameters;

        public string Parameters
        {
            get { return parameters; }
            set { parameters = value; shortcutParameters = null; }
        }

        /// <summary>
        /// Parameters read as JSON on first use; null when empty or not readable.
        /// </summary>
        [JsonIgnore]
        public ShortcutParameter ShortcutParameters
        {
            get
            {
                if (shortcutParameters == null && !string.IsNullOrEmpty(parameters))
                {
                    try { shortcutParameters = JSON.Deserialize<ShortcutParameter>(parameters); }
                    catch { }
                }
                return shortcutParameters;
            }
        }

        /// <summary>
        /// Blank shortcuts fill unused slots and are not shown.
        /// </summary>
        [JsonIgnore]
        public bool IsVisible => !string.IsNullOrEmpty(Label);
    }
}
