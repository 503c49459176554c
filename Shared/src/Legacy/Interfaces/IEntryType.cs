/*
 * Legacy entry contract: settable ID, read-only type name and status flags, settable completion
 * flag, and attached order alerts.
 */
using Shared.Legacy.Objects;
using System.Collections.Generic;

namespace Shared.Legacy.Interfaces
{
    public interface IEntryType
    {
        long ID { get; set; }
        string TypeOfEntry { get; }
        bool MissingRequirements { get; }
        bool Sent { get; }
        bool Deleted { get; }
        bool CreationCompleted { get; set; }
        List<OrderAlert> OrderAlerts { get; set; }
    }
}
