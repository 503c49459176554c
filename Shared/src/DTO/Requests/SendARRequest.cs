/*
 * Request that carries a single ARPackage to the service.
 */
using AirServices.DTO.Base;

namespace AirServices.DTO.Requests
{
	public class SendARRequest : Request
	{
		public ARPackage AR { get; set; }
	}
}
