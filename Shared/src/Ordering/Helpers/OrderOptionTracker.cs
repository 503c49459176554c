/*
 * Reads an order's OptionTrackerData string as "key|value" pairs separated by commas and keeps
 * them in Values. Each Set writes the whole string back to the order.
 */
using System;
using System.Collections.Generic;
using Shared.Ordering.Headers;

namespace Shared.Ordering.Helpers
{
  public class OrderOptionTracker
  {
    public Dictionary<string, string> Values = new Dictionary<string, string>();

    Order order;

    public OrderOptionTracker(Order order)
    {
      this.order = order;

      if (order != null && !String.IsNullOrEmpty(order.OptionTrackerData))
      {
        foreach (string i in order.OptionTrackerData.Split(','))
        {
          var sub = i.Split('|');
          // An entry that does not split into exactly two parts on "|" is skipped.
          if (sub.Length == 2)
          {
            Values.Add(sub[0], sub[1]);
          }
        }
      }
    }

    public void Set(string key, string value)
    {
      if (!Values.ContainsKey(key))
        Values.Add(key, value);
      else Values[key] = value;

      // The whole string is rebuilt from Values. Example: keys a=1 and b=2 give "a|1,b|2".
      var final = "";
      foreach (var sub in Values.Keys)
      {
        var v = Values[sub];
        if (!String.IsNullOrEmpty(final)) final += ",";
        final += sub + "|" + v;
      }

      order.OptionTrackerData = final;
    }

    public string Get(string key)
    {
      string val = "";
      // For a missing key, TryGetValue sets val to null, so Get returns null and not the empty
      // string.
      Values.TryGetValue(key, out val);
      return val;
    }
  }
}
