namespace Shared.Controls.ItemTiles
{
	/// <summary>
	/// Tile of a par-build order line: the par tile (par, on hand, order quantity); what each
	/// column does is up to the par-build item view model.
	/// </summary>
	public class ParBuildTile : ParTile
	{
	}
}
