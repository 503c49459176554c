using System;

namespace Shared.Masters
{

    /// <summary>
    /// The device's offline state: the user's offline toggle and when offline data was last
    /// downloaded (null before the first download).
    /// </summary>
    public class OfflineConfiguration
    {
        public bool InOfflineMode { get; set; }
        public DateTime? PreviousDataDateTime { get; set; }
    }

}
