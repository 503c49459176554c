/*
 * Request carrying a list of PaymentPackage entries along with an ARKey string.
 */
using AirServices.DTO.Base;
using System.Collections.Generic;

namespace AirServices.DTO.Requests
{
	public class SendPaymentRequest : Request
	{
		public string ARKey { get; set; }
		public List<PaymentPackage> Payments { get; set; }
	}
}
