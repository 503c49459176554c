using System.Collections.Generic;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;

namespace AirServices.DTO.Requests
{
	/// <summary>
	/// The order header as sent to the service; its lines go separately as ItemPackages under the
	/// same Key.
	/// </summary>
	public class OrderPackage : HeaderPackage
	{
		public OrderPackage() { }

		public OrderPackage(Order order) : base(order)
		{
			Alerts = order.Alerts;
		}

		public List<Alert> Alerts { get; set; }
	}
}
