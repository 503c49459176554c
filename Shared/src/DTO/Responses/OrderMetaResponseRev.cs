/*
 * Response returning the order's instructions; the list starts empty rather than null.
 */
using AirServices.DTO.Responses.Base;
using Shared.Ordering.Auxiliary;
using System.Collections.Generic;

namespace AirServices.DTO.Responses
{
	public class OrderMetaResponseRev : Response
	{
		public List<Instruction> Instructions { get; set; } = new List<Instruction>();
	}
}
