/*
 * A totals-list heading row holding only its text.
 */
namespace Shared.ViewCellModels.Totals
{
	public class TotalHeaderViewCellModel : TotalViewCellModel
	{
		public string Text { get; set; }

		public TotalHeaderViewCellModel(string text)
		{
			Text = text;
		}
	}
}
