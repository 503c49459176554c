/*
 * Row for an order in the send selection list; the status checks in turn whether it is sent, has
 * incomplete instructions, or has any incomplete item, so a sent order shows its confirmation even
 * if incomplete.
 */
using System.Linq;

namespace Shared.ViewCellModels.Sending
{
	public class SelectOrderViewCellModel : Headers.OrderViewCellModel
	{
		#region Properties

		public override string StatusText
		{
			get
			{
				if (Order.Sent)
				{
					return "TAP TO OPEN (SENT " + Order.SentOn.ToString("MM/dd/yy hh:mm tt") + " - CONFIRM:" + Order.ConfirmationNumber + ")";
				}
				else if (Order.Incomplete)
				{
					return "MISSING INSTRUCTION REQUIREMENTS"; 
				}
				else if (Order.All().Any(x => x.Incomplete))
				{
					return "MISSING ITEM REQUIREMENTS";
				}
				else
				{
					return "TAP TO SELECT";
				}
			}
		}

		#endregion

		#region Methods
		
		public SelectOrderViewCellModel(Ordering.Headers.Order order) : base(order)
		{
		}
		
		#endregion
	}
}
