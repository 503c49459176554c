/*
 * A Request carrying only an Id string on top of its base fields.
 */
using AirServices.DTO.Base;

namespace AirServices.DTO.Requests
{
	public class ActivateRequest : Request
	{
		public string Id { get; set; }
	}
}
