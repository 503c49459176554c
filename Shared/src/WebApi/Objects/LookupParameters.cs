namespace Shared.WebApi.Objects
{
	/// <summary>
	/// Extra values for an item lookup; Millis is the time the scan or entry took.
	/// </summary>
	public class LookupParameters
	{
		public int Millis { get; set; }
	}
}
