/*
 * A Request carrying one OrderKey string, shaped like CheckOrderRequest.
 */
using AirServices.DTO.Base;

namespace AirServices.DTO.Requests
{
	public class FinishOrderRequest : Request
	{
		public string OrderKey { get; set; }
	}
}
