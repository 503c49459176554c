using System.Collections.Generic;
using AirServices.DTO.Responses.Base;
using Shared.Ordering.Elements.Auxiliary;
using Shared.WebApi.Objects;

namespace AirServices.DTO.Responses
{
	public class ItemDetailResponseRev : Response
	{
		public List<ItemDetail> ItemDetails { get; set; } = new List<ItemDetail>();
		public ItemSetDisplay ItemSetDisplay { get; set; }

		public bool HasDetails { get { return ItemDetails != null && ItemDetails.Count > 0; } }

		/// <summary>
		/// Set by the client when the service could not be reached or did not answer in time.
		/// </summary>
		public bool ServiceFailureEncountered { get; set; }
	}
}
