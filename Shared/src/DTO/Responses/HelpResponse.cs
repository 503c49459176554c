/*
 * Response that returns a single help link as a string.
 */
using AirServices.DTO.Responses.Base;

namespace AirServices.DTO.Responses
{
	public class HelpResponse : Response
	{
		public string HelpUrl { get; set; }
	}
}
