/*
 * Flat copy of an order line's fields for sending, made either empty for deserializers or from an
 * Item, with that item's options flattened into a list of key-value pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Ordering.Elements;

namespace AirServices.DTO.Requests
{
	/// <summary>
	/// One order line as sent to the service, with the key and value of each of its options.
	/// </summary>
	public class ItemPackage
	{
		/// <summary>
		/// Leaves Options null, unlike the constructor that takes an Item.
		/// </summary>
		public ItemPackage() { }

		public ItemPackage(Item item)
		{
			ID = item.ID;
			Number = item.Number;
			Qty = item.Qty;
			UOM = item.UOM;
			QtyOnHand = item.QtyOnHand;
			UOM1OnHand = item.UOM1OnHand;
			UOM2OnHand = item.UOM2OnHand;
			PAR = item.PAR;
			Percent = item.Percent;
			ListId = item.ListId;
			OriginalItem = item.OriginalItem;
			Created = item.Created;
			Modified = item.Modified;
			Deleted = item.Deleted;
			// After this constructor Options is never null: a missing Details or OptionList gives
			// an empty list. Each option keeps only its Key and Value, in list order.
			Options = item.Details?.OptionList?.Select(x => new KeyValuePair<string, string>(x.Key, x.Value)).ToList()
				?? new List<KeyValuePair<string, string>>();
		}

		public long ID { get; set; }
		public string Number { get; set; }
		public double Qty { get; set; }
		public int UOM { get; set; }
		public int QtyOnHand { get; set; }
		public int UOM1OnHand { get; set; }
		public int UOM2OnHand { get; set; }
		public int PAR { get; set; }
		public int Percent { get; set; }
		public string ListId { get; set; }
		public string OriginalItem { get; set; }
		public DateTime Created { get; set; }
		public DateTime Modified { get; set; }
		public bool Deleted { get; set; }
		public List<KeyValuePair<string, string>> Options { get; set; }
	}
}
