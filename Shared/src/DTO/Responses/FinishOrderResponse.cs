/*
 * Response that returns a confirmation number string for a finished order.
 */
using AirServices.DTO.Responses.Base;

namespace AirServices.DTO.Responses
{
	public class FinishOrderResponse : Response
	{
		public string ConfirmationNumber { get; set; }
	}
}
