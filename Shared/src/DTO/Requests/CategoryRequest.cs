/*
 * A HeaderRequest naming the active order by its key and carrying a list of categories.
 */
using AirServices.DTO.Base;
using Shared.Ordering.Auxiliary;
using System.Collections.Generic;

namespace AirServices.DTO.Requests
{
	public class CategoryRequest : HeaderRequest
	{
		public string ActiveOrderKey { get; set; }
		public List<Category> Categories { get; set; }
	}
}
