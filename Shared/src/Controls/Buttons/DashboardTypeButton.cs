namespace Shared.Controls.Buttons
{
    /// <summary>
    /// The dashboard tile for an order type (a DashboardTypeViewCellModel); the same tile as
    /// DashboardButton.
    /// </summary>
    public class DashboardTypeButton : DashboardButton
    {
    }
}
