/*
 * Response that wraps one BrowsableItems object for item browsing.
 */
using AirServices.DTO.Responses.Base;
using Shared.WebApi.Objects;

namespace AirServices.DTO.Responses
{
	public class ItemBrowseResponse : Response
	{
		public BrowsableItems BrowsableItems { get; set; }
	}
}
