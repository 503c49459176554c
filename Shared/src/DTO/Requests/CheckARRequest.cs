/*
 * A Request carrying one ARKey string for the service to check.
 */
using AirServices.DTO.Base;

namespace AirServices.DTO.Requests
{
	public class CheckARRequest : Request
	{
		public string ARKey { get; set; }
	}
}
