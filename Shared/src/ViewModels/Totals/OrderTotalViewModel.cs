/*
 * Builds the totals list for one order: an "ALL ITEMS" section from the order's general total
 * templates and, if group templates exist, one section per calculated group. The constructor
 * stores the order and filter and fills Totals at once. OrderTotalHelper computes a set of values
 * per key using the filter. Key "*" holds the figures for the whole order, and every other key
 * holds a group. Each template's Value text has placeholders such as {items} or {cost} replaced
 * with those figures to form a row.
 */
using Shared.Commands;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements;
using Shared.Ordering.Filters;
using Shared.Ordering.Headers;
using Shared.Ordering.Helpers;
using Shared.Setup;
using Shared.ViewCellModels.Totals;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Shared.ViewModels.Totals
{
    public class OrderTotalViewModel : Base.BaseViewModel
    {
        //Overrides
        public override string SecondaryHeaderDisplayString
        {
            get { return "TOTALS"; }
        }

        //Standard
        private Order order;
        private CheckInFilterItem filter;

        public OrderTotalViewModel(INavigation navigation, Order order, CheckInFilterItem filter) : base(navigation)
        {
            this.order = order;
            this.filter = filter;
            this.populate();
        }

        public ObservableCollection<TotalViewCellModel> Totals { get; set; } = new ObservableCollection<TotalViewCellModel>();

        private async void populate()
        {
            // An order with no items leaves the list empty and never runs the helper.
            if (this.order.All().Count == 0)
            {
                return;
            }

            this.Totals.Clear();

            OrderTotalHelper totaler = new OrderTotalHelper(this.order, "general");
            totaler.Calculate(this.filter);

            // Sections are matched case-insensitively, so "General" and "general" both count; rows
            // keep the templates' stored order.
            List<Total> generalTotals = this.order.Totals.FindAll(x => x.Section.ToLower() == "general");

            this.Totals.Add(new TotalHeaderViewCellModel("ALL ITEMS"));
            // The "*" entry holds the figures over all items that the filter lets through.
            OrderTotalHelper.Values allTotals = totaler.Calculations["*"];

            foreach (Total aTotal in generalTotals)
            {
                string value = aTotal.Value;

                // Example: Value "{completed} of {items}" with Completed 3 and Items 10 becomes "3
                // of 10". Money placeholders get a "$" and two decimals, so Cost 12.5 becomes
                // "$12.50". Placeholders are matched case-sensitively, and unknown ones are left
                // as written.
                value = value.Replace("{items}", allTotals.Items.ToString());
                value = value.Replace("{completed}", allTotals.Completed.ToString());
                value = value.Replace("{righton}", allTotals.RightOn.ToString());
                value = value.Replace("{over}", allTotals.Over.ToString());
                value = value.Replace("{under}", allTotals.Under.ToString());
                value = value.Replace("{shipped}", allTotals.Shipped.ToString());
                value = value.Replace("{offlist}", allTotals.Offlist.ToString());
                value = value.Replace("{quantity}", allTotals.Quantity.ToString());
                value = value.Replace("{srp}", "$" + allTotals.SRP.ToString("F2"));
                value = value.Replace("{cost}", "$" + allTotals.Cost.ToString("F2"));
                value = value.Replace("{margin}", "$" + allTotals.Margin.ToString("F2"));

                this.Totals.Add(new TotalEntryViewCellModel(aTotal.Label, value));
            }

            List<Total> groupTotals = this.order.Totals.FindAll(x => x.Section.ToLower() == "group");

            // Group sections appear only when at least one group template exists; each non-"*" key
            // becomes a header showing its Description in upper case.
            if(groupTotals.Count > 0)
            {
                foreach(string key in totaler.Calculations.Keys)
                {
                    if(key == "*")
                    {
                        continue;
                    }

                    // allTotals is reused to hold this group's figures, and each group template is
                    // filled with them exactly as the general ones were above.
                    allTotals = totaler.Calculations[key];
                    this.Totals.Add(new TotalHeaderViewCellModel(allTotals.Description.ToUpper()));

                    foreach (Total aTotal in groupTotals)
                    {
                        string value = aTotal.Value;

                        value = value.Replace("{items}", allTotals.Items.ToString());
                        value = value.Replace("{completed}", allTotals.Completed.ToString());
                        value = value.Replace("{righton}", allTotals.RightOn.ToString());
                        value = value.Replace("{over}", allTotals.Over.ToString());
                        value = value.Replace("{under}", allTotals.Under.ToString());
                        value = value.Replace("{shipped}", allTotals.Shipped.ToString());
                        value = value.Replace("{offlist}", allTotals.Offlist.ToString());
                        value = value.Replace("{quantity}", allTotals.Quantity.ToString());
                        value = value.Replace("{srp}", "$" + allTotals.SRP.ToString("F2"));
                        value = value.Replace("{cost}", "$" + allTotals.Cost.ToString("F2"));
                        value = value.Replace("{margin}", "$" + allTotals.Margin.ToString("F2"));

                        this.Totals.Add(new TotalEntryViewCellModel(aTotal.Label, value));
                    }
                }
            }
        }
    }
}
