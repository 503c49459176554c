/*
 * Empty base type shared by the total header and entry rows.
 */
namespace Shared.ViewCellModels.Totals
{
	public class TotalViewCellModel
	{
	}
}
