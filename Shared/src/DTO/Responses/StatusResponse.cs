using AirServices.DTO.Responses.Base;

namespace AirServices.DTO.Responses
{
	public class StatusResponse : Response
	{
		public bool Disabled { get; set; }
		public bool UpdateConfiguration { get; set; }

		/// <summary>
		/// Set by the client when it made this answer up itself because the service gave none.
		/// </summary>
		public bool LocallySet { get; set; }
	}
}
