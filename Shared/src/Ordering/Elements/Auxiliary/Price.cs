/*
 * Computes money figures for one Item from its ItemDetail, picking the column set (1, 2 or 3) that
 * matches the item's unit of measure. Savings and Cost first look for a quantity break when the
 * item is sold in its default unit, and then fall back to the detail's own figures. SRP, Savings
 * and Cost are totals for the item's quantity, while DefaultCost is a single-unit cost. Every
 * property reads item.Details anew, so results follow later changes to the item.
 */
using System.Linq;

namespace Shared.Ordering.Elements.Auxiliary
{
    #region Price

    public class Price
    {
        /// <summary>
        /// This is read through item on each use, so the item passed to the constructor must not be
        /// null; a null Details makes every property return its fallback value.
        /// </summary>
        private ItemDetail detail => item.Details;
        private Item item;

        public Price(Item item)
        {
            this.item = item;
        }

        /// <summary>
        /// How many items of the selected unit (singles, cases, pallets) there are in individual items.
        /// </summary>
        public int RetailCount
        {
            get
            {
                // UOMs:  0 - Undefined,  1 - Singles,  2 - Cases,  3 - Pallets
                if (detail == null)
                {
                    return 1;
                }

                // Units outside 1 to 3, such as 0, keep the count of 1.
                int uom = (int) item.UOM;

                int retailCount = 1;
                if (uom == 1)
                {
                    retailCount = detail.RetailCount1;
                }
                else if (uom == 2)
                {
                    retailCount = detail.RetailCount2;
                }
                else if (uom == 3)
                {
                    retailCount = detail.RetailCount3;
                }

                return retailCount;
            }
        }

        /// <summary>
        /// Calculated savings.
        /// </summary>
        public float Savings
        {
            get
            {
                if (detail == null)
                {
                    return 0;
                }

                int uom = (int) item.UOM;

                float savings = 0;
                if (uom == detail.DefaultUOM && detail.QuantityBreakList != null)
                {
                    // Takes the first break in list order whose Qty is at or below the item's
                    // quantity, so list order decides the tier. With breaks [10, 5] and Qty 7, the
                    // 5 break is used; with [5, 10] and Qty 12, the 5 break is also used.
                    var cbrk = detail.QuantityBreakList.FirstOrDefault(x => item.Qty >= x.Qty);
                    if (cbrk != null)
                    {
                        if (uom == 1)
                        {
                            savings = cbrk.Savings1;
                        }
                        else if (uom == 2)
                        {
                            savings = cbrk.Savings2;
                        }
                        else if (uom == 3)
                        {
                            savings = cbrk.Savings3;
                        }
                    }
                }

                // A zero from the break, or no break at all, falls back to the detail's savings
                // for the unit. The result is multiplied by quantity: Savings2 of 0.25 with Qty 4
                // gives 1.0.
                if (savings == 0)
                {
                    if (uom == 1)
                    {
                        savings = detail.Savings1;
                    }
                    else if (uom == 2)
                    {
                        savings = detail.Savings2;
                    }
                    else if (uom == 3)
                    {
                        savings = detail.Savings3;
                    }
                }
                return (float)(savings * item.Qty);
            }
        }

        /// <summary>
        /// Manufacturer's suggested retail price per unit.
        /// </summary>
        public float SRP
        {
            get
            {
                // UOMs:  0 - Undefined,  1 - Singles,  2 - Cases,  3 - Pallets

                if (detail == null)
                {
                    return 0;
                }

                int uom = (int) item.UOM;

                float srp = 0;
                if (uom == 1)
                {
                    srp = detail.SRP1;
                }
                else if (uom == 2)
                {
                    srp = detail.SRP2;
                }
                else if (uom == 3)
                {
                    srp = detail.SRP3;
                }
                // Unit 0 or any other unit outside 1 to 3 leaves srp at 0, so the total is 0.
                return (float)(srp * item.Qty);
            }
        }

        /// <summary>
        /// Cost to Sell (each) Per Selected Metric
        /// </summary>
        public float Cost
        {
            get
            {
                // item.UOM will be equal to the unit being sold, the value defined in the item.Details.DefaultUOM is to
                // be a best-guess default to start with, but should be updated.
                if (detail == null)
                {
                    return 0;
                }

                float output = 0;
                float uom = item.UOM;

                float lastUom = -1;
                float lastOutput = 0;

                if (uom == detail.DefaultUOM && detail.QuantityBreakList != null)
                {
                    var cbrk = detail.QuantityBreakList.FirstOrDefault(x => item.Qty >= x.Qty);
                    if (cbrk != null)
                    {
                        // A break's Price, when positive, is used whatever the unit; otherwise the
                        // break's Cost column for the unit applies. Breaks built from a database
                        // row carry only Price, so their Cost columns are 0 and fall through to
                        // the item's own costs below.
                        if (cbrk.Price > 0)
                        {
                            output = cbrk.Price;
                        }
                        else
                        {
                            if (uom == 1)
                            {
                                output = cbrk.Cost1;
                            }
                            else if (uom == 2)
                            {
                                output = cbrk.Cost2;
                            }
                            else if (uom == 3)
                            {
                                output = cbrk.Cost3;
                            }
                        }
                    }
                }

                if (output == 0)
                {
                    if (lastUom == uom)
                    {
                        output = lastOutput;
                    }
                    else if (uom == 1 || uom == 0)
                    {
                        // Unlike SRP and Savings, an undefined unit 0 is priced as singles here.
                        // Any override of 0 or more replaces the detail cost; only a negative
                        // override falls back to Cost1.
                        if (item.Cost1Override > -1)
                        {
                            output = item.Cost1Override;
                        }
                        else
                        {
                            output = detail.Cost1;
                        }
                    }
                    else if (uom == 2)
                    {
                        if (item.Cost2Override > -1)
                        {
                            output = item.Cost2Override;
                        }
                        else
                        {
                            output = detail.Cost2;
                        }
                    }
                    else if (uom == 3)
                    {
                        if (item.Cost3Override > -1)
                        {
                            output = item.Cost3Override;
                        }
                        else
                        {
                            output = detail.Cost3;
                        }
                    }
                }

                // For example, UOM 2 and Qty 3 with no matching break, Cost2Override of -1 and a
                // detail Cost2 of 9.5 give 28.5.
                return (float)(output * item.Qty);
            }
        }

        /// <summary>
        /// Cost to Sell (each) Per Default Metric
        /// </summary>
        public float DefaultCost
        {
            get
            {
                // item.UOM will be equal to the unit being sold, the value defined in the item.Details.DefaultUOM is to
                // be a best-guess default to start with, but should be updated.
                if (detail == null)
                {
                    return 0;
                }

                float output = 0;
                // Always uses the default unit and ignores the item's chosen unit, quantity breaks
                // and overrides. The result is not multiplied by quantity, and an unknown default
                // unit gives 0.
                float uom = detail.DefaultUOM;

                float lastUom = -1;
                float lastOutput = 0;
                if (output == 0)
                {
                    if (lastUom == uom)
                    {
                        output = lastOutput;
                    }
                    else if (uom == 1)
                    {
                        output = detail.Cost1;
                    }
                    else if (uom == 2)
                    {
                        output = detail.Cost2;
                    }
                    else if (uom == 3)
                    {
                        output = detail.Cost3;
                    }
                }

                return output;
            }
        }

        /// <summary>
        /// Amount made on the sale of an item.
        /// </summary>
        public float Margin => SRP - Cost;
    }

    #endregion
}
