/*
 * Flat copy of a Header's fields for sending, built either empty for deserializers or from an
 * existing Header.
 */
using System;
using System.Collections.Generic;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers.Base;

namespace AirServices.DTO.Requests
{
	/// <summary>
	/// What an order and a receivable header send to the service alike.
	/// </summary>
	public class HeaderPackage
	{
		public HeaderPackage() { }

		/// <summary>
		/// The header must not be null; values are copied field by field, and the three lists are
		/// assigned by reference, so later changes to the header's lists show here too.
		/// </summary>
		public HeaderPackage(Header header)
		{
			ID = header.ID;
			Key = header.Key;
			HumanRedableId = header.HumanRedableId;
			DeviceId = header.DeviceId;
			Created = header.Created;
			Modified = header.Modified;
			Deleted = header.Deleted;
			Customers = header.Customers;
			Types = header.Types;
			Instructions = header.Instructions;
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
	}
}
