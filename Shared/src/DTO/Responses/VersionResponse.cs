/*
 * Response returning the DeviceVersionInfo for a version request.
 */
using AirServices.DTO.Responses.Base;
using Shared.Setup.Config;

namespace AirServices.DTO.Responses
{
	public class VersionResponse : Response
	{
		public DeviceVersionInfo Version { get; set; }
	}
}
