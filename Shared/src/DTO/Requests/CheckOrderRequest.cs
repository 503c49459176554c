/*
 * A Request carrying one OrderKey string and nothing else of its own.
 */
using AirServices.DTO.Base;

namespace AirServices.DTO.Requests
{
	public class CheckOrderRequest : Request
	{
		public string OrderKey { get; set; }
	}
}
