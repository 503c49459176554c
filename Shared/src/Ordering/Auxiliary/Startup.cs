using System.Collections.Generic;
using Newtonsoft.Json;
using Shared.Converters;
using Shared.Serializers;

namespace Shared.Ordering.Auxiliary
{
    /// <summary>
    /// A screen shown when a new order is created, before the order itself: Action "lists" (or
    /// "list") opens the categories of Category, "items" the item list of Category. Parameters
    /// holds the settings as JSON.
    /// </summary>
    public class Startup
    {
        public class StartupParameter
        {
            public List<string> Category { get; set; } = new List<string>();

            /// <summary>
            /// Offers "do not show again" on the item list.
            /// </summary>
            public bool AllowDismissal { get; set; }
        }

        public Startup()
        {
        }

        public Startup(Dictionary<string, object> row)
        {
            Label = Change.ToString(row, "label");
            Action = Change.ToString(row, "action");
            Parameters = Change.ToString(row, "parameters");
        }

        public string Label { get; set; }
        public string Action { get; set; } = "";

        private string parameters;
        private StartupParameter startupParameters;

        public string Parameters
        {
            get { return parameters; }
            set { parameters = value; startupParameters = null; }
        }

        /// <summary>
        /// Parameters read as JSON on first use; empty settings when missing or not readable.
        /// </summary>
        [JsonIgnore]
        public StartupParameter StartupParameters
        {
            get
            {
                if (startupParameters == null && !string.IsNullOrEmpty(parameters))
                {
                    try { startupParameters = JSON.Deserialize<StartupParameter>(parameters); }
                    catch { }
                }
                if (startupParameters == null) startupParameters = new StartupParameter();
                return startupParameters;
            }
        }

        /// <summary>
        /// The flag set when the user chose not to see this startup again.
        /// </summary>
        [JsonIgnore]
        public string DismissalKey => "skip_startup_" + Label;
    }
}
