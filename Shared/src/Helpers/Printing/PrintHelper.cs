/*
 * Answers printing questions for one order Item and formats its prices and costs as two-decimal
 * strings. The unit of measure, 1, 2 or 3, selects which of the three SRP and cost figures
 * CurrentSRP and CurrentCost return, and each SRP figure can be replaced by a matching option
 * value. Members that read Details give false or an empty string when Details is missing.
 */
using Shared.Ordering.Elements;
using System.Linq;

namespace Shared.Helpers.Printing
{
    public class PrintHelper
    {
        Item item;

        public PrintHelper(Item item)
        {
            this.item = item;
        }

        /// <summary>
        /// A deleted item, an item without details, or one whose details disallow it cannot print a
        /// tag; CanPrintOnReceipt runs the same checks against AllowReceiptPrint.
        /// </summary>
        public bool CanPrintTag()
        {
            if (item.Deleted) {
                return false;
            }

            if (item.Details == null) {
                return false;
            }

            if (!item.Details.AllowTagPrint) {
                return false;
            }

            return true;
        }

        public bool CanPrintOnReceipt()
        {
            if (item.Deleted)
            {
                return false;
            }

            if (item.Details == null)
            {
                return false;
            }

            if (!item.Details.AllowReceiptPrint)
            {
                return false;
            }

            return true;
        }

        public string SRP1
        {
            get
            {
                if (item.Details != null)
                {
                    // Only the first option with OverrideCost 0 is considered; if its Value is
                    // empty, SRP1 from the details is used even when a later matching option has a
                    // value.
                    var tag = item.Details.OptionList.FirstOrDefault(x =>
                        x.OptionParameter != null && 
                        x.OptionParameter.OverrideCost == 0
                    );

                    if (tag != null && !string.IsNullOrEmpty(tag.Value))
                    {
                        // F2 turns a converted 12.5 into 12.50, using the current culture's
                        // decimal separator.
                        return Converters.Change.ToFloat(tag.Value).ToString("F2");
                    }

                    return item.Details.SRP1.ToString("F2");
                }
                else
                {
                    return "";
                }
            }
        }

        public string SRP2
        {
            get
            {
                if (item.Details != null)
                {
                    // OverrideCost 1 overrides SRP2, just as 0 overrides SRP1 and 2 overrides
                    // SRP3.
                    var tag = item.Details.OptionList.FirstOrDefault(x =>
                        x.OptionParameter != null &&
                        x.OptionParameter.OverrideCost == 1
                    );

                    if (tag != null && !string.IsNullOrEmpty(tag.Value))
                    {
                        return Converters.Change.ToFloat(tag.Value).ToString("F2");
                    }

                    return item.Details.SRP2.ToString("F2");
                }
                else
                {
                    return "";
                }
            }
        }


        public string SRP3
        {
            get
            {
                if (item.Details != null)
                {
                    var tag = item.Details.OptionList.FirstOrDefault(x =>
                        x.OptionParameter != null &&
                        x.OptionParameter.OverrideCost == 2
                    );

                    if (tag != null && !string.IsNullOrEmpty(tag.Value))
                    {
                        return Converters.Change.ToFloat(tag.Value).ToString("F2");
                    }

                    return item.Details.SRP3.ToString("F2");
                }
                else
                {
                    return "";
                }
            }
        }
        public string CurrentSRP
        {
            get
            {
                string srp = "";

                // A UOM outside 1 to 3 leaves the empty string.
                switch(item.UOM) {
                    case 1:
                        srp = SRP1;
                        break;
                    case 2:
                        srp = SRP2;
                        break;
                    case 3:
                        srp = SRP3;
                        break;
                }

                return srp;
            }
        }

        public string CurrentCost
        {
            get
            {
                string cost = "";

                if(item.Details == null) {
                    return "";
                }

                // With UOM 2 and a Cost2 of 3.5 this returns 3.50; any other UOM value gives an
                // empty string.
                switch (item.UOM)
                {
                    case 1:
                        cost = item.Details.Cost1.ToString("F2");
                        break;
                    case 2:
                        cost = item.Details.Cost2.ToString("F2");
                        break;
                    case 3:
                        cost = item.Details.Cost3.ToString("F2");
                        break;
                }

                return cost;

            }
        }

        public string ExtendedSRP
        {
            get
            {
                // Extended figures come from item.Pricing rather than Details, so they do not
                // depend on the details being loaded.
                return item.Pricing.SRP.ToString("F2");
            }
        }

        public string ExtendedCost
        {
            get
            {
                return item.Pricing.Cost.ToString("F2");
            }
        }

        
    }
}
