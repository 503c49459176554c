using Shared.Setup.Config;

namespace AirServices.DTO.Base
{
	/// <summary>
	/// Every request carries the device's user; it is the only credential the service gets.
	/// </summary>
	public class Request
	{
		public User User { get; set; }
	}
}
