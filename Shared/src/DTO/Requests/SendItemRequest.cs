/*
 * Request carrying a list of item packages together with an order key.
 */
using AirServices.DTO.Base;
using System.Collections.Generic;

namespace AirServices.DTO.Requests
{
	public class SendItemRequest : Request
	{
		public string OrderKey { get; set; }
		public List<ItemPackage> Items { get; set; }
	}
}
