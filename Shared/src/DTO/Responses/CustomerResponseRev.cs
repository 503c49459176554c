/*
 * Response carrying a legacy CustomerSet plus the customer list, which starts as an empty list
 * rather than null.
 */
using AirServices.DTO.Responses.Base;
using Shared.Ordering.Auxiliary;
using System.Collections.Generic;

namespace AirServices.DTO.Responses
{
	public class CustomerResponseRev : Response
	{
		public Shared.Legacy.Objects.CustomerSet CustomerSet { get; set; }
		public List<Customer> Customers { get; set; } = new List<Customer>();
	}
}
