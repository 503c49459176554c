/*
 * Totals an order's eligible items into buckets: "*" for all items, plus one bucket for each total
 * group when group totals apply. Each bucket counts the items and sums quantity, SRP and cost, and
 * it notes any SRP at or below zero. Totals are the order totals whose section matches the
 * requested type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;

namespace Shared.Ordering.Helpers
{
  public class OrderTotalCalculator
  {
    Order order;
    public List<Total> Totals { get; private set; }
    public int TotalCount { get { return Totals.Count; } }

    public Dictionary<string, Values> Calculations = new Dictionary<string, Values>();
    private bool hasGroupTotal;

    public OrderTotalCalculator(Order order, string typeOfTotal)
    {
      this.order = order;

      // The section is compared without regard to case.
      this.Totals = order.Totals.FindAll(x => x.Section.ToLower() == typeOfTotal.ToLower());
      // Group buckets are filled only when a total's label mentions "group" or the section is
      // "general".
      if (Totals.Any(x => x.Label.ToLower().Contains("group")) || typeOfTotal.ToLower() == "general")
        this.hasGroupTotal = true;
    }

    /// <summary>
    /// There is no await inside, so the work finishes synchronously before the returned task
    /// completes.
    /// </summary>
    public async Task Calculate()
    {
      Calculations.Clear();

      var items = order.All();
      for (var i = 0; i < items.Count; i++)
      {
        var item = items[i];
        // Skips items that are not orderable, deleted, without details, with more than one item
        // detail, or not yet saved (ID 0 or less).
        if (!item.Orderable || item.Deleted || item.Details == null || item.ItemDetails.Count > 1 || item.ID <= 0) continue;

        increment(item, "*", "ALL");
  
        if (hasGroupTotal && !string.IsNullOrEmpty(item.Details.TotalGroupId))
          increment(item, item.Details.TotalGroupId, item.Details.TotalGroupDescription);
      }
    }

    void increment(Elements.Item item, string groupId, string groupDescription)
    {
      Values values;
      // A bucket takes its description from the first item that creates it. Later items keep that
      // description.
      if (!Calculations.TryGetValue(groupId, out values))
      {
        values = new Values();
        values.Description = groupDescription;
        Calculations.Add(groupId, values);
      }
   
      values.Items++;
      values.Quantity += item.Qty;

      values.SRP += item.Pricing.SRP;
      values.Cost += item.Pricing.Cost;

      if (item.Pricing.SRP <= 0)
        values.HasZeroSRP = true;
    }

    public class Values
    {
      public string Description;
      public int Items;
      public double Quantity;

      public float SRP;
      public float Cost;
      /// <summary>
      /// Margin is worked out on each read. Example: SRP 10 and cost 6 give 4.
      /// </summary>
      public float Margin { get { return this.SRP - this.Cost; } }


      public bool HasZeroSRP;
    }
  }
}
