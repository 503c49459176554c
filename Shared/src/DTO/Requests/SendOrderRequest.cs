/*
 * Request that carries a single OrderPackage to the service.
 */
using AirServices.DTO.Base;

namespace AirServices.DTO.Requests
{
	public class SendOrderRequest : Request
	{
		public OrderPackage Order { get; set; }
	}
}
