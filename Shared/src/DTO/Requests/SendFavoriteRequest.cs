/*
 * Request that carries a list of Favorite records to the service.
 */
using AirServices.DTO.Base;
using Shared.Ordering.Favorites;
using System.Collections.Generic;

namespace AirServices.DTO.Requests
{
	public class SendFavoriteRequest : Request
	{
		public List<Favorite> Favorites { get; set; }
	}
}
