using Shared.Ordering.Headers;

namespace AirServices.DTO.Requests
{
	/// <summary>
	/// The receivable header as sent to the service; its payments go separately as
	/// PaymentPackages under the same Key.
	/// </summary>
	public class ARPackage : HeaderPackage
	{
		public ARPackage() { }

		public ARPackage(AR ar) : base(ar)
		{
			Cash = ar.Cash;
			Check = ar.Check;
			CheckNumber = ar.CheckNumber;
			Total = ar.Total;
			Applied = ar.Applied;
		}

		public float Cash { get; set; }
		public float Check { get; set; }
		public string CheckNumber { get; set; }
		public float Total { get; set; }
		public float Applied { get; set; }
	}
}
