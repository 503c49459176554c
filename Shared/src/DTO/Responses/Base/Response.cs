namespace AirServices.DTO.Responses.Base
{
	/// <summary>
	/// Common part of every service reply: Status 1 means done, 0 means failed; Message explains a
	/// failure.
	/// </summary>
	public class Response
	{
		public int Status { get; set; }
		public string Message { get; set; }
	}
}
