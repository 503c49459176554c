/*
 * Row for an AR in the send selection list; once the AR is sent, the status shows the sent time
 * and confirmation number, otherwise a tap-to-select prompt.
 */
namespace Shared.ViewCellModels.Sending
{
	public class SelectARViewCellModel : Headers.ARViewCellModel
	{
		#region Properties

		public override string StatusText
		{
			get
			{
				if (AR.Sent)
				{
					return "TAP TO OPEN (SENT " + AR.SentOn.ToString("MM/dd/yy hh:mm tt") + " - CONFIRM:" + AR.ConfirmationNumber + ")";
				}
				else
				{
					return "TAP TO SELECT";
				}
			}
		}

		#endregion

		#region Methods
		
		public SelectARViewCellModel(Ordering.Headers.AR ar) : base(ar)
		{
		}
		
		#endregion
	}
}
