/*
 * Request type that adds no members to what HeaderRequest already carries.
 */
using AirServices.DTO.Base;

namespace AirServices.DTO.Requests
{
	public class PrintRequest : HeaderRequest
	{
	}
}
