/*
 * Response carrying one TypePrompt in its OrderPrompt property.
 */
using AirServices.DTO.Responses.Base;
using Shared.WebApi.Objects;

namespace AirServices.DTO.Responses
{
	public class OrderTypeResponseRev : Response
	{
		public TypePrompt OrderPrompt { get; set; }
	}
}
