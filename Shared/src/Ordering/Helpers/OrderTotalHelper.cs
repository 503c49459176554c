/*
 * Counts an order's eligible items into an "*" bucket and per-group buckets, then writes the
 * results into the display text of the matching totals. Call Calculate before Apply, because Apply
 * only reads Calculations. Calculate counts check-in statuses when a filter is given, and
 * receiving statuses for receiving headers. Apply replaces tokens in each total's Value, fills in
 * the group name in its Label, and then saves the order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements.Enums;
using Shared.Ordering.Elements.Helpers;
using Shared.Ordering.Enums;
using Shared.Ordering.Filters;
using Shared.Ordering.Headers;
using Shared.Ordering.Support;

namespace Shared.Ordering.Helpers
{
  public class OrderTotalHelper
  {
    CheckInItemHelper checkInHelper;
    ReceivingItemHelper receivingHelper = new ReceivingItemHelper();

    Order order;
    ParameterReader parameterReader;
    CheckInFilterItem filter;

    public List<Total> Totals { get; private set; }
    public int TotalCount { get { return Totals.Count; } }

    public Dictionary<string, Values> Calculations = new Dictionary<string, Values>();
    private TypeOfHeader typeOfHeader;
    private bool hasGroupTotal;

    public OrderTotalHelper(Order order, string typeOfTotal=null)
    {
      checkInHelper = new CheckInItemHelper();

      this.order = order;
      parameterReader = new ParameterReader(order.Parameters);
      typeOfHeader = parameterReader.TypeOfHeader;

      // Without a typeOfTotal, Totals stays null, so TotalCount and Apply need one.
      if (typeOfTotal != null)
      {
        this.Totals = order.Totals.FindAll(x => x.Section.ToLower() == typeOfTotal.ToLower());
        if (Totals.Any(x => x.Label.ToLower().Contains("group")) || typeOfTotal.ToLower() == "general")
          this.hasGroupTotal = true;
      }
    }
    public void Calculate(CheckInFilterItem filter =null)
    {
      // The filter is kept in a field so that increment can read it for every item.
      this.filter = filter;

      Calculations.Clear();

      var items = order.All();
      for (var i = 0; i < items.Count; i++)
      {
        var item = items[i];
        // Uses the same rules for eligible items as OrderTotalCalculator.
        if (!item.Orderable || item.Deleted || item.Details == null || item.ItemDetails.Count > 1 || item.ID <= 0) continue;

        increment(item, "*", "ALL");
  
        if (hasGroupTotal && !string.IsNullOrEmpty(item.Details.TotalGroupId))
          increment(item, item.Details.TotalGroupId, item.Details.TotalGroupDescription);
      }
    }
    public void Apply()
    {
      for (var i = 0; i < Totals.Count; i++)
      {
        var t = Totals[i];

        Values v = getTotalValueObject(t.Label);
        // A total with no matching bucket, or one that hides when any item's SRP is not positive,
        // is shown blank.
        if (v == null || (t.HideIfNoSRP && v.HasZeroSRP))
        {
          t.DisplayLabel = "";
          t.DisplayValue = "";
          continue;
        }

        var l = t.Label;
        var val = t.Value;

        if (l.ToLower().Contains("group"))
        {
          // Example: the label "Group {group:BEV}" has "{group:BEV}" replaced by the description
          // of bucket "BEV".
          var start = l.IndexOf("{");
          var end = l.IndexOf("}");
          var total = l.Substring(start, (end - start) + 1);

          l = l.Replace(total, v.Description);
        }

        val = val.Replace("{completed}", v.Completed.ToString());
        val = val.Replace("{righton}", v.RightOn.ToString());
        val = val.Replace("{over}", v.Over.ToString());
        val = val.Replace("{under}", v.Under.ToString());
        val = val.Replace("{shipped}", v.Shipped.ToString());
        val = val.Replace("{offlist}", v.Offlist.ToString());
        val = val.Replace("{touched}", v.Touched.ToString());
        val = val.Replace("{untouched}", v.Untouched.ToString());
        val = val.Replace("{items}", v.Items.ToString());
        val = val.Replace("{quantity}", v.Quantity.ToString());
        val = val.Replace("{par}", v.PAR.ToString());
        val = val.Replace("{qoh}", v.QOH.ToString());

        // Money tokens get "$" and two decimals. Example: 12.5 becomes "$12.50".
        val = val.Replace("{srp}", "$" + v.SRP.ToString("F2"));
        val = val.Replace("{cost}", "$" + v.Cost.ToString("F2"));
        val = val.Replace("{margin}", "$" + v.Margin.ToString("F2"));
        val = val.Replace("{savings}", "$" + v.Savings.ToString("F2"));

        t.DisplayLabel = l;
        t.DisplayValue = val;
      }

      // Only an order that has been saved before is written again, and its modified time is kept.
      if (order.ID > 0)
        order.Save(applyModifiedDateTime: false);
     }

    private Values getTotalValueObject(string label)
    {
      Values values = null;
      if (label.ToLower().Contains("group"))
      {
        var start = label.IndexOf("{");
        var end = label.IndexOf("}");
        var total = label.Substring(start + 1, (end - start) - 1);
        // The key is the text after ":" inside the braces. With no ":", IndexOf returns -1, so the
        // whole brace text is the key.
        total = total.Substring(total.IndexOf(':') + 1);

        Calculations.TryGetValue(total, out values);
      }
      else Calculations.TryGetValue("*", out values);

      return values;
    }

    void increment(Elements.Item item, string groupId, string groupDescription)
    {
      Values values;
      if (!Calculations.TryGetValue(groupId, out values))
      {
        values = new Values();
        values.Description = groupDescription;
        Calculations.Add(groupId, values);
      }

      // With a filter, only items whose CheckInFilter equals the filter's Abbrev, or any item when
      // Abbrev is "*", add to Items and the status counts. Quantity, touched, stock and price
      // totals still count every item.
      if (filter != null)
      {
        if (item.Details.CheckInFilter == filter.Abbrev || filter.Abbrev == "*")
        {
          values.Items++;
          switch (checkInHelper.GetStatus(item))
          {
            case CheckInStatus.OFFLIST:
              values.Offlist++;
              break;
            case CheckInStatus.OVER:
              values.Over++;
              break;
            // A right-on item counts as both RightOn and Completed.
            case CheckInStatus.RIGHTON:
              values.RightOn++;
              values.Completed++;
              break;
            case CheckInStatus.SHIPPED:
              values.Shipped++;
              break;
            case CheckInStatus.UNDER:
              values.Under++;
              break;
          }
        }
      }
      else
      {
        values.Items++;
        // Without a filter, status counts are kept only for receiving headers. EXACT counts like
        // RIGHTON.
        if (typeOfHeader == TypeOfHeader.Receiving)
        {
          switch (receivingHelper.GetStatus(item))
          {
            case ReceivingStatus.EXACT:
              values.RightOn++;
              values.Completed++;
              break;
            case ReceivingStatus.UNDER:
              values.Under++;
              break;
            case ReceivingStatus.OVER:
              values.Over++;
              break;
          }
        }
      }

      values.Quantity += item.Qty;

      if (item.Touched)
        values.Touched++;
      else values.Untouched++;

      // Negative on-hand and PAR values count as zero.
      values.QOH += item.QtyOnHand >= 0 ? item.QtyOnHand : 0;
      values.PAR += item.PAR >= 0 ? item.PAR : 0;

      values.SRP += item.Pricing.SRP;
      values.Cost += item.Pricing.Cost;
      values.Savings += item.Pricing.Savings;

      if (item.Pricing.SRP <= 0)
        values.HasZeroSRP = true;
    }

    public class Values
    {
      public string Description;
      public int Completed;
      public int RightOn;
      public int Over;
      public int Under;
      public int Shipped;
      public int Offlist;
      public int Items;
      public double Quantity;
      public int Touched;
      public int Untouched;
      
      public int PAR;
      public int QOH;

      public float SRP;
      public float Cost;
      public float Margin { get { return this.SRP - this.Cost; } }
      public float Savings;

      public bool HasZeroSRP;
    }
  }
}
