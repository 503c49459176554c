namespace AirServices.DTO.Responses
{
	/// <summary>
	/// Values of Response.Status.
	/// </summary>
	public static class Status
	{
		public const int Failed = 0;
		public const int Success = 1;
		public const int NotFound = 2;
	}
}
