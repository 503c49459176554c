using System;
using System.Collections.Generic;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;

namespace AirServices.DTO.Requests
{
	/// <summary>
	/// The order header as sent to the service; its lines go separately as ItemPackages under the
	/// same Key.
	/// </summary>
	public class OrderPackage
	{
		public OrderPackage() { }

		public OrderPackage(Order order)
		{
			ID = order.ID;
			Key = order.Key;
			HumanRedableId = order.HumanRedableId;
			DeviceId = order.DeviceId;
			Created = order.Created;
			Modified = order.Modified;
			Deleted = order.Deleted;
			Customers = order.Customers;
			Types = order.Types;
			Instructions = order.Instructions;
			Alerts = order.Alerts;
		}

		public long ID { get; set; }
		public string Key { get; set; }
		public string HumanRedableId { get; set; }
		public string DeviceId { get; set; }
		public DateTime Created { get; set; }
		public DateTime Modified { get; set; }
		public bool Deleted { get; set; }
		public List<Customer> Customers { get; set; }
		public List<Shared.Ordering.Auxiliary.Type> Types { get; set; }
		public List<Instruction> Instructions { get; set; }
		public List<Alert> Alerts { get; set; }
	}
}
