/*
 * Sets a cell's background color from order totals: if the architect's first type is "PICK", it
 * totals the first unsent, undeleted header whose types are "PICK" and then this item's
 * abbreviation, and that total's "*" entry makes the cell light green or yellow; otherwise the
 * cell stays transparent.
 */
using System.Linq;

using Shared.WebApi.Objects;
using Shared.Ordering.Containers;
using Shared.Ordering.Headers.Architects;
using Shared.ViewModels.Creation;
using Shared.Ordering.Helpers;
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Base;
using Xamarin.Forms;

namespace BELLABEX.Custom.ViewCellModels
{
	public class ImperialTypeItemViewCellModel : TypeItemViewCellModel
	{
		HeaderArchitect architect = null;
		Color backcolor = Color.Transparent;

		public override Color Backcolor
		{
			get
			{
				return backcolor;
			}
		}

		public ImperialTypeItemViewCellModel
		(
			HeaderArchitect architect,
			TypePromptItem item
		)
		: base(item)
		{
			this.architect = architect;

			backcolor = Color.Transparent;

			if (architect.Types.Count > 0 
				&& architect.Types.First().Value == "PICK")
			{
				// Checking Count > 1 keeps Types[1] in range; FirstOrDefault gives null when no
				// header matches, so the color stays transparent.
				Header header = HeaderContainer.All.Where(x => 
					!x.Deleted
					&& !x.Sent
					&& x.Types.Count > 1
					&& x.Types[0].Value == "PICK"
					&& x.Types[1].Value == item.Abbrev
				).FirstOrDefault();

				if (header != null)
				{
					OrderTotalHelper helper = new OrderTotalHelper(header as Order, null);

					helper.Calculate(null);

					if (helper.Calculations.ContainsKey("*"))
					{
						OrderTotalHelper.Values item1 = helper.Calculations["*"];

						// Example: RightOn 5 with Items 5 gives light green, while RightOn 3 with
						// Items 5 gives yellow.
						if (item1.RightOn >= item1.Items)
						{
							backcolor = Color.LightGreen;
						}
						else if (item1.RightOn < item1.Items)
						{
							backcolor = Color.Yellow;
						}
					}
				}
			}
		}
	}
}
