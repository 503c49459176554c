namespace Shared.Controls.Buttons
{
    /// <summary>
    /// The model of a flag button on an item tile, the flag counterpart of TileActionViewModel;
    /// a click on it is reported through Delegates.OnFlagClickedHandler.
    /// </summary>
    public class TileFlagButtonModel
    {
    }
}
