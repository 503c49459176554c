/*
 * Response returning a customer list, empty by default, for an offline request.
 */
using AirServices.DTO.Responses.Base;
using Shared.Ordering.Auxiliary;
using System.Collections.Generic;

namespace AirServices.DTO.Responses
{
	public class OfflineResponse : Response
	{
		public List<Customer> Customers { get; set; } = new List<Customer>();
	}
}
