/*
 * A Request carrying the name of the Screen that help is asked for.
 */
using AirServices.DTO.Base;

namespace AirServices.DTO.Requests
{
	public class HelpRequest : Request
	{
		public string Screen { get; set; }
	}
}
