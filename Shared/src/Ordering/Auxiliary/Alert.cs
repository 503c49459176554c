using Newtonsoft.Json;
using Shared.Ordering.Headers.Base;

namespace Shared.Ordering.Auxiliary
{
    /// <summary>
    /// A problem or note the server reports when an order is checked before sending. Type is
    /// "error", "warning" or "message"; the yes and no options carry what to do next.
    /// </summary>
    public class Alert
    {
        public int AlertID { get; set; }
        public string Type { get; set; } = "";
        public string Message { get; set; }
        public string OptionYes { get; set; }
        public string OptionNo { get; set; }
        public OptionAction YesAction { get; set; }
        public OptionAction NoAction { get; set; }

        /// <summary>
        /// Set while the server still reports the alert.
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Set when the user chose an option that lets the send go past the alert.
        /// </summary>
        public bool Bypassed { get; set; }

        /// <summary>
        /// An active alert the user has not bypassed stops the send.
        /// </summary>
        [JsonIgnore]
        public bool AttentionRequired => Active && !Bypassed;

        [JsonIgnore]
        public bool IsMessage => Type != null && Type.ToLower() == "message";
    }
}
