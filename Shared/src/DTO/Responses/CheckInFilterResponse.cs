using AirServices.DTO.Responses.Base;
using Shared.Ordering.Filters;

namespace AirServices.DTO.Responses
{
	public class CheckInFilterResponse : Response
	{
		/// <summary>
		/// True when Filter holds a further level to choose from.
		/// </summary>
		public bool Populated { get; set; }
		public CheckInFilter Filter { get; set; }
	}
}
