/*
 * Response with lists of ARHeader and ARInvoice records, both of which start as empty lists rather
 * than null.
 */
using AirServices.DTO.Responses.Base;
using Shared.WebApi.Objects;
using System.Collections.Generic;

namespace AirServices.DTO.Responses
{
	public class ARDetailResponse : Response
	{
		public List<ARHeader> Headers { get; set; } = new List<ARHeader>();
		public List<ARInvoice> Invoices { get; set; } = new List<ARInvoice>();
	}
}
