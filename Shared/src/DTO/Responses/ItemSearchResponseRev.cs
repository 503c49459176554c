/*
 * Response with the ItemDetail records found by a search plus an ItemSetDisplay for showing them;
 * the detail list starts empty rather than null.
 */
using AirServices.DTO.Responses.Base;
using Shared.Ordering.Elements.Auxiliary;
using Shared.WebApi.Objects;
using System.Collections.Generic;

namespace AirServices.DTO.Responses
{
	public class ItemSearchResponseRev : Response
	{
		public List<ItemDetail> ItemDetails { get; set; } = new List<ItemDetail>();
		public ItemSetDisplay ItemSetDisplay { get; set; }
	}
}
