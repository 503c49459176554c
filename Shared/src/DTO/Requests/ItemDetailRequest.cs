/*
 * A HeaderRequest with the active order key, a lookup Value and its LookupParameters.
 */
using AirServices.DTO.Base;
using Shared.WebApi.Objects;

namespace AirServices.DTO.Requests
{
	public class ItemDetailRequest : HeaderRequest
	{
		public string ActiveOrderKey { get; set; }
		public string Value { get; set; }
		public LookupParameters Params { get; set; }
	}
}
