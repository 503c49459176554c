using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Shared.Ordering.Elements;

namespace Shared.Scanners
{
    /// <summary>
    /// Reports scanned items to analytics under the configured scan engine flag; with no flag
    /// nothing is reported.
    /// </summary>
    public class ScanTracker
    {
        private string engineFlag;

        public ScanTracker(string engineFlag)
        {
            this.engineFlag = engineFlag;
        }

        public void Log(Item item)
        {
            if (string.IsNullOrEmpty(engineFlag) || item == null) return;

            Analytics.TrackEvent("Item Scanned", new Dictionary<string, string> { { "engine", engineFlag }, { "item", item.Number } });
        }
    }
}
