/*
 * Request carrying a key string and a list of customer identifiers.
 */
using AirServices.DTO.Base;
using System.Collections.Generic;

namespace AirServices.DTO.Requests
{
	public class OfflineRequest : Request
	{
		public string Key { get; set; }
		public List<string> Customers { get; set; }
	}
}
