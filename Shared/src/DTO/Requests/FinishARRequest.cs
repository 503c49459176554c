/*
 * A Request carrying one ARKey string, the same shape as CheckARRequest.
 */
using AirServices.DTO.Base;

namespace AirServices.DTO.Requests
{
	public class FinishARRequest : Request
	{
		public string ARKey { get; set; }
	}
}
