/*
 * Response that returns a confirmation number string for a finished AR.
 */
using AirServices.DTO.Responses.Base;

namespace AirServices.DTO.Responses
{
	public class FinishARResponse : Response
	{
		public string ConfirmationNumber { get; set; }
	}
}
