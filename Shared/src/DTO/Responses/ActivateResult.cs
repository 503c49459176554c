namespace AirServices.DTO.Responses
{
	/// <summary>
	/// The service's verdict on an activation attempt; Message is shown when it fails.
	/// </summary>
	public class ActivateResult
	{
		public bool IsSuccessful { get; set; }
		public string Message { get; set; }
	}
}
