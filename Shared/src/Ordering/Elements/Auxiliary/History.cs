/*
 * Holds an order's invoice, date and quantity read from a row dictionary under the invoice, date
 * and qty keys.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Shared.Converters;
using static Shared.Converters.Change;

namespace Shared.Ordering.Elements.Auxiliary {
    public class History {

        public History() {}
        public History(Dictionary <string,object> row) {
            OrderInvoice = Change.ToString(row, "invoice");
            Date = Change.ToString(row, "date");
            Qty = ToInt32(row, "qty");
        }

        public string OrderInvoice {get;set;}
        public string Date {get;set;}
        public int Qty {get;set;}
        /// <summary>
        /// Not read from the row, so it stays null unless set after construction.
        /// </summary>
        public string Text {get;set;}
    }
}
