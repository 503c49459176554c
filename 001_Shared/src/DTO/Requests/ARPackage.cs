using System;
using System.Collections.Generic;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;

namespace AirServices.DTO.Requests
{
	/// <summary>
	/// The receivable header as sent to the service; its payments go separately as
	/// PaymentPackages under the same Key.
	/// </summary>
	public class ARPackage
	{
		public ARPackage() { }

		public ARPackage(AR ar)
		{
			ID = ar.ID;
			Key = ar.Key;
			HumanRedableId = ar.HumanRedableId;
			DeviceId = ar.DeviceId;
			Created = ar.Created;
			Modified = ar.Modified;
			Deleted = ar.Deleted;
			Customers = ar.Customers;
			Types = ar.Types;
			Instructions = ar.Instructions;
			Cash = ar.Cash;
			Check = ar.Check;
			CheckNumber = ar.CheckNumber;
			Total = ar.Total;
			Applied = ar.Applied;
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
		public float Cash { get; set; }
		public float Check { get; set; }
		public string CheckNumber { get; set; }
		public float Total { get; set; }
		public float Applied { get; set; }
	}
}
