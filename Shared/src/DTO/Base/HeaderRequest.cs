using System.Collections.Generic;
using Shared.Ordering.Auxiliary;

namespace AirServices.DTO.Base
{
	/// <summary>
	/// A request made for a header: its customers and order types.
	/// </summary>
	public class HeaderRequest : Request
	{
		public List<Customer> Customers { get; set; }
		public List<Shared.Ordering.Auxiliary.Type> OrderTypes { get; set; }
	}
}
