/*
 * A HeaderRequest carrying the previously used CheckInFilter as Previous.
 */
using AirServices.DTO.Base;
using Shared.Ordering.Filters;

namespace AirServices.DTO.Requests
{
	public class CheckInFilterRequest : HeaderRequest
	{
		public CheckInFilter Previous { get; set; }
	}
}
