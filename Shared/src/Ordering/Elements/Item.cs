using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Shared.Converters;
using Shared.Data.Repositories;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Headers;
using Shared.Serializers;
using SQLite;

namespace Shared.Ordering.Elements
{
    /// <summary>
    /// One line of an order. The looked-up item records are kept as JSON in ItemDetailBlob; Details
    /// is the first of them and stays null until a lookup has been applied.
    /// </summary>
    public class Item : Base.Element
    {
        private List<ItemDetail> itemDetails;

        public Item()
        {
            databaseWriter = new Writer(this);
        }

        /// <summary>
        /// Creates a new line for the given order; a scanned or typed number starts at one.
        /// </summary>
        public Item(Order order, string number) : this()
        {
            this.Order = order;
            this.ParentID = order.ID;
            this.Number = number;
            this.Qty = 1;
            this.Created = DateTime.Now;
        }

        #region Stored values

        public string Number { get; set; }
        public double Qty { get; set; }
        public int UOM { get; set; }

        /// <summary>
        /// Counts below zero mean "not counted yet".
        /// </summary>
        public int QtyOnHand { get; set; } = -1;
        public int UOM1OnHand { get; set; } = -1;
        public int UOM2OnHand { get; set; } = -1;
        public int PAR { get; set; } = -1;
        public int Percent { get; set; }

        public bool OverrideApplied { get; set; }
        public bool Touched { get; set; }
        public string ListId { get; set; }

        public string OriginalItem { get; set; }
        public string OriginalDescription { get; set; }
        public string SubstitutionChain { get; set; } = "";

        public bool Printed { get; set; }
        public string PrintedLabel { get; set; }

        /// <summary>
        /// Entered values that found this line, as "|value|" entries.
        /// </summary>
        public string SearchKeys { get; set; } = "";

        public string ItemDetailBlob { get; set; }

        #endregion

        #region Runtime values

        [Ignore, JsonIgnore]
        public Order Order { get; set; }

        [Ignore, JsonIgnore]
        public List<ItemDetail> ItemDetails
        {
            get
            {
                if (itemDetails == null)
                {
                    itemDetails = string.IsNullOrEmpty(ItemDetailBlob) ? null : JSON.Deserialize<List<ItemDetail>>(ItemDetailBlob);
                    if (itemDetails == null) itemDetails = new List<ItemDetail>();
                }
                return itemDetails;
            }
        }

        [Ignore, JsonIgnore]
        public ItemDetail Details => ItemDetails.FirstOrDefault();

        [Ignore, JsonIgnore]
        public Price Pricing => new Price(this);

        [Ignore, JsonIgnore]
        public Shared.Helpers.Printing.PrintHelper PrintHelper => new Shared.Helpers.Printing.PrintHelper(this);

        [Ignore, JsonIgnore]
        public override bool Locked => Order != null && Order.Locked;

        [Ignore, JsonIgnore]
        public bool OrderDeleted => Order != null && Order.Deleted;

        [Ignore, JsonIgnore]
        public bool Orderable => Details != null && Details.IsOrderable;

        /// <summary>
        /// True while a live line has a required option without a value.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool Incomplete => !Deleted && Details != null && Details.OptionList.Any(x => x.Required && string.IsNullOrEmpty(x.Value));

        /// <summary>
        /// An option whose parameter names OverrideCost 0, 1 or 2 replaces cost 1, 2 or 3 with its
        /// value; -1 means no override.
        /// </summary>
        [Ignore, JsonIgnore]
        public float Cost1Override => costOverride(0);
        [Ignore, JsonIgnore]
        public float Cost2Override => costOverride(1);
        [Ignore, JsonIgnore]
        public float Cost3Override => costOverride(2);

        #endregion

        public event Action<string> PropertyUpdated;

        public void ReportPropertyUpdated(string propertyName)
        {
            PropertyUpdated?.Invoke(propertyName);
        }

        public void ApplyDetails(ItemDetail detail)
        {
            ApplyDetails(new List<ItemDetail> { detail });
        }

        /// <summary>
        /// Takes the lookup results. The unit, PAR and (for a line not yet saved) the quantity
        /// start from the first result's defaults.
        /// </summary>
        public void ApplyDetails(List<ItemDetail> details)
        {
            itemDetails = details;
            ItemDetailBlob = JSON.Serialize(details);

            ItemDetail detail = Details;
            if (detail != null)
            {
                if (UOM <= 0) UOM = detail.DefaultUOM;
                if (PAR < 0) PAR = detail.ParQty;
                if (ID <= 0 && detail.DefaultQty > 0) Qty = detail.DefaultQty;
            }

            ReportPropertyUpdated(null);
        }

        /// <summary>
        /// Combines the unit counts into QtyOnHand in parent units: UOM1 divided by ParDivisor and
        /// rounded, plus UOM2. Divisor 4 with UOM1 6 and UOM2 2 gives 4.
        /// </summary>
        public void ApplyOnHandQuantities()
        {
            int divisor = Details != null ? Details.ParDivisor : 1;
            if (divisor < 1) divisor = 1;

            QtyOnHand = (int)Math.Round((double)Math.Max(UOM1OnHand, 0) / divisor, MidpointRounding.AwayFromZero) + Math.Max(UOM2OnHand, 0);
        }

        /// <summary>
        /// For inventory counts the line quantity is the combined on-hand count.
        /// </summary>
        public void CalculateInventoryQuantity()
        {
            ApplyOnHandQuantities();
            Qty = QtyOnHand;
        }

        public void AddSearchKey(string value)
        {
            if (string.IsNullOrEmpty(value) || ContainsSearchKey(value)) return;
            SearchKeys = (SearchKeys ?? "") + "|" + value + "|";
        }

        public bool ContainsSearchKey(string value)
        {
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(SearchKeys)) return false;
            return SearchKeys.Contains("|" + value + "|");
        }

        private float costOverride(int index)
        {
            if (Details == null) return -1;
            Option option = Details.OptionList.FirstOrDefault(x => x.OptionParameter.OverrideCost == index && !string.IsNullOrEmpty(x.Value));
            if (option == null) return -1;
            return option.Value.ToFloat();
        }

        public class Writer : Data.Interfaces.IDatabaseWriter
        {
            private Item _item;
            private Repository<Item> repo;
            private Repository<Item> repository => repo ?? (repo = new Repository<Item>());

            public Writer(Item item)
            {
                this._item = item;
            }

            public void Save(bool applyModifiedDateTime = true)
            {
                if (_item.Order != null) _item.ParentID = _item.Order.ID;
                _item.ID = repository.Save(_item, applyModifiedDateTime);
                // The order's live totals recalculate on every saved change of its items.
                _item.Order?.NotifyItemModified(_item);
            }

            public void ForceSave()
            {
                _item.ID = repository.Save(_item, applyModifiedDateTime: false);
            }

            public void Remove()
            {
                repository.Delete(_item);
            }

            public void ReportSynced()
            {
                repository.Update(_item);
            }
        }
    }
}
