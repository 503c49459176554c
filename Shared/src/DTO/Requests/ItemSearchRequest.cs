/*
 * Request carrying a search value, a filter and the active order key for an item search.
 */
using AirServices.DTO.Base;
using Shared.WebApi.Objects;

namespace AirServices.DTO.Requests
{
	public class ItemSearchRequest : HeaderRequest
	{
		public string ActiveOrderKey { get; set; }
		public Filter Filter { get; set; }
		public string Value { get; set; }
	}
}
