/*
 * Response carrying a legacy GroupSet and its group list, which starts empty rather than null.
 */
using AirServices.DTO.Responses.Base;
using Shared.Ordering.Auxiliary;
using System.Collections.Generic;

namespace AirServices.DTO.Responses
{
	public class GroupResponseRev : Response
	{
		public Shared.Legacy.Objects.GroupSet GroupSet { get; set; }
		public List<Group> Groups { get; set; } = new List<Group>();
	}
}
