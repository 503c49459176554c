/*
 * Response listing the alerts raised by an AR check; the list starts empty.
 */
using AirServices.DTO.Responses.Base;
using Shared.Ordering.Auxiliary;
using System.Collections.Generic;

namespace AirServices.DTO.Responses
{
	public class CheckARResponse : Response
	{
		public List<Alert> Alerts { get; set; } = new List<Alert>();
	}
}
