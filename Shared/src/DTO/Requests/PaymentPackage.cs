/*
 * Wire form of a Payment. The copy constructor takes each stored value of a Payment and leaves out
 * its AR link and display helpers. The parameterless constructor leaves every field at its
 * default.
 */
using System;
using Shared.Ordering.Elements;

namespace AirServices.DTO.Requests
{
	/// <summary>
	/// One invoice payment as sent to the service.
	/// </summary>
	public class PaymentPackage
	{
		public PaymentPackage() { }

		/// <summary>
		/// The payment's members are read directly, so a null payment throws NullReferenceException
		/// here.
		/// </summary>
		public PaymentPackage(Payment payment)
		{
			ID = payment.ID;
			Number = payment.Number;
			Date = payment.Date;
			Description = payment.Description;
			Total = payment.Total;
			Paid = payment.Paid;
			Selected = payment.Selected;
			Created = payment.Created;
			Modified = payment.Modified;
			Deleted = payment.Deleted;
		}

		public long ID { get; set; }
		public string Number { get; set; }
		public string Date { get; set; }
		public string Description { get; set; }
		public float Total { get; set; }
		public float Paid { get; set; }
		public bool Selected { get; set; }
		public DateTime Created { get; set; }
		public DateTime Modified { get; set; }
		public bool Deleted { get; set; }
	}
}
