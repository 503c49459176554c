namespace Shared.Legacy.Objects
{
    /// <summary>
    /// An alert raised on an entry (IEntryType.OrderAlerts).
    /// </summary>
    public class OrderAlert
    {
    }
}
