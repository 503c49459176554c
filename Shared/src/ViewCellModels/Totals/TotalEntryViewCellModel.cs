/*
 * A totals-list row holding a label and its value, both set at construction.
 */
namespace Shared.ViewCellModels.Totals
{
	public class TotalEntryViewCellModel : TotalViewCellModel
	{
		public string Text { get; set; }
		public string Value { get; set; }

		public TotalEntryViewCellModel(string text, string value)
		{
			Text = text;
			Value = value;
		}
	}
}
