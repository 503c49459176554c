/*
 * A Request carrying a list of Group objects in Groups.
 */
using AirServices.DTO.Base;
using Shared.Ordering.Auxiliary;
using System.Collections.Generic;

namespace AirServices.DTO.Requests
{
	public class CustomerRequest : Request
	{
		public List<Group> Groups { get; set; }
	}
}
