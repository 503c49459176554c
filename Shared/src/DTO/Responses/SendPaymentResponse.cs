/*
 * Response type for sending payments; it adds nothing to Response.
 */
using AirServices.DTO.Responses.Base;

namespace AirServices.DTO.Responses
{
	public class SendPaymentResponse : Response
	{
	}
}
