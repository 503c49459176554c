/*
 * Request that carries a list of log entry strings to the service.
 */
using AirServices.DTO.Base;
using System.Collections.Generic;

namespace AirServices.DTO.Requests
{
	public class OfflineLogReport : Request
	{
		public List<string> Entries { get; set; }
	}
}
