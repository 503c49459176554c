/*
 * Holds a date and quantity read from a row dictionary, or set field by field after an empty
 * construction.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Shared.Converters;
using static Shared.Converters.Change;

namespace Shared.Ordering.Elements.Auxiliary {
    public class ForceOut {

        public ForceOut() {}
        public ForceOut(Dictionary <string,object> row) {
            // Qualified because an unqualified ToString would bind to object.ToString before the
            // static import.
            Date = Change.ToString(row, "date");
            Qty = ToInt32(row, "qty");
        }

        public string Date {get;set;}
        public int Qty {get;set;}
    }
}
