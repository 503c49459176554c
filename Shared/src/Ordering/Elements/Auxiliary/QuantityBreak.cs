/*
 * Holds one quantity price tier that Price matches against an item's quantity. The row constructor
 * fills only Item, Qty and Price, leaving the cost and savings columns at 0.
 */
using System.Collections.Generic;
using Shared.Converters;
using Newtonsoft.Json;

namespace Shared.Ordering.Elements.Auxiliary
{
    #region QuantityBreak

    public class QuantityBreak
    {
        public QuantityBreak()
        {
        }

        public QuantityBreak(Dictionary<string, object> row)
        {
            Item = Change.ToString(row, "item");
            Qty = Change.ToInt32(row, "qty");
            Price = Change.ToFloat(row, "price");
        }

        #region Properties (Public)

        [JsonIgnore]
        public string Item { get; set; }

        public int Qty { get; set; }
        public float Price { get; set; }
        public float Cost1 { get; set; }
        public float Cost2 { get; set; }
        public float Cost3 { get; set; }
        public float Savings1 { get; set; }
        public float Savings2 { get; set; }
        public float Savings3 { get; set; }

        #region Ignores

        [JsonIgnore]
        public string FormattedPrice => "$" + Price.ToString("F2");

        #endregion

        #endregion
    }

    #endregion
}
