/*
 * Response returning receipt and label print formats; both lists start empty rather than null.
 */
using AirServices.DTO.Responses.Base;
using Shared.Printing;
using System.Collections.Generic;

namespace AirServices.DTO.Responses
{
	public class PrintResponse : Response
	{
		public List<ReceiptFormat> ReceiptFormats { get; set; } = new List<ReceiptFormat>();
		public List<LabelFormat> LabelFormats { get; set; } = new List<LabelFormat>();
	}
}
