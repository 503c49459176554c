/*
 * A HeaderRequest with the active order's key and the browse parameters.
 */
using AirServices.DTO.Base;
using Shared.WebApi.Objects;

namespace AirServices.DTO.Requests
{
	public class ItemBrowseRequest : HeaderRequest
	{
		public string ActiveOrderKey { get; set; }
		public BrowseRequestParameters Parameters { get; set; }
	}
}
