/*
 * Builds display strings for an order's header and caches each one in a field the first time it is
 * read. TypeHeader joins the order types' descriptions. CustomHeader and CustomName both take a
 * template from the order parameters and replace each "{section.column}" placeholder with a value
 * from the order's instructions, first customer or order types, then upper-case the result. A
 * cached value is reused only when it is non-empty, so an empty result is built again on every
 * read.
 */
using System;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements;
using System.Linq;
using Shared.Ordering.Headers;

namespace Shared.Ordering.Helpers
{
  public class OrderHeaderHelper
  {
    Order order;
    private string typeHeader;
    private string customHeader;
    private string customName;

    public string TypeHeader
    {
      get
      {
        // Example: types described as "Pickup" and "Return" give "Pickup - Return". With no types
        // the result stays empty and is rebuilt on each read.
        if (String.IsNullOrEmpty(typeHeader))
        {
          typeHeader = "";
          foreach (var t in order.Types)
          {
            if (typeHeader != "")
              typeHeader += " - ";

            typeHeader += t.Description;
          }
        }
        return typeHeader;
      }
    }
    public string CustomHeader
    {
      get
      {
        if (String.IsNullOrEmpty(customHeader))
        {
          var reader = new ParameterReader(order.Parameters);
          var parameter = reader.CustomHeader;          

          // Each pass takes the text from the first "{" to the first "}" and replaces it. The loop
          // ends only when no "{" is left, because a missing match still replaces the segment with
          // an empty string.
          while (parameter.Contains("{"))
          {
            var start = parameter.IndexOf("{");
            var end = parameter.IndexOf("}");
            var segment = parameter.Substring(start, (end - start) + 1);
            // Example: "{ordertypes[1].description}" gives the section "ordertypes[1]", which is
            // then split into the section "ordertypes" and the index 1.
            var section = segment.Substring(0, segment.IndexOf(".")).Replace("{", "").Replace("}", "");

            var index = 0;
            if (section.Contains("["))
            {
              // When the text in the brackets is not a number, TryParse sets index to 0, so the
              // first type is used.
              int.TryParse(section.Substring(section.IndexOf('[')).Replace("[", "").Replace("]", ""), out index);
              section = section.Substring(0, section.IndexOf('['));
            }


            // The column is the text after the first ".", without braces. It is "description" in
            // the example above.
            var column = segment.Substring(segment.IndexOf(".") + 1).Replace("{", "").Replace("}", "");

            // A section that matches no case leaves this empty, so the placeholder is removed from
            // the output.
            string replace = "";

            switch (section)
            {
              case "meta":
                {
                  // Instruction keys are compared without regard to case. A LIST instruction shows
                  // the description of the item whose Abbrev equals the stored value. Any other
                  // type shows the raw value.
                  var metaPrompt = order.Instructions.FirstOrDefault(x => x.Key.ToLower() == column.ToLower());
                  if (metaPrompt != null)
                  {
                    if (metaPrompt.Type == "LIST")
                    {
                      var item = metaPrompt.Items.FirstOrDefault(x => x.Abbrev == metaPrompt.Value);
                      if (item != null)
                        replace = item.Description;
                    }
                    else replace = metaPrompt.Value;
                  }

                  break;
                }
              case "customer":
                {
                  // Only the first customer is used. The property name is lower-cased but the
                  // column is not, so a column with capitals in the template never matches.
                  var cust = order.Customers[0];
                  var properties = cust.GetType().GetProperties();
                  for (int i = 0; i < properties.Length; i++)
                  {
                    var p = properties[i];
                    if (p.Name.ToLower() == column)
                    {
                      // A null property value becomes an empty string.
                      replace = p.GetValue(cust)?.ToString() ?? "";
                    }
                  }

                  break;
                }
              case "ordertypes":
                {
                  // Picks the order type at the index parsed from the brackets, or the first type
                  // when there were no brackets.
                  var type = order.Types[index];
                  var properties = type.GetType().GetProperties();
                  for (int i = 0; i < properties.Length; i++)
                  {
                    var p = properties[i];
                    if (p.Name.ToLower() == column)
                    {
                      replace = p.GetValue(type)?.ToString() ?? "";
                    }
                  }

                  break;
                }
            }

            // Replace changes every occurrence of the same placeholder at once, so a repeated
            // placeholder is resolved in one pass.
            parameter = parameter.Replace(segment, replace);
          }

          // Upper-cased only after every substitution, so the replaced values are upper-cased too.
          customHeader = parameter.ToUpper();
        }

        return customHeader;
      }
    }
    public string CustomName
    {
      get
      {
        if (String.IsNullOrEmpty(customName))
        {
          // Uses the same placeholder rules as CustomHeader, but reads the CustomName template and
          // caches the result in its own field.
          var reader = new ParameterReader(order.Parameters);
          var parameter = reader.CustomName;

          while (parameter.Contains("{"))
          {
            var start = parameter.IndexOf("{");
            var end = parameter.IndexOf("}");
            var segment = parameter.Substring(start, (end - start) + 1);
            var section = segment.Substring(0, segment.IndexOf(".")).Replace("{", "").Replace("}", "");

            var index = 0;
            if (section.Contains("["))
            {
              int.TryParse(section.Substring(section.IndexOf('[')).Replace("[", "").Replace("]", ""), out index);
              section = section.Substring(0, section.IndexOf('['));
            }

            var column = segment.Substring(segment.IndexOf(".") + 1).Replace("{", "").Replace("}", "");

            string replace = "";

            switch(section)
            {
              case "meta":
                {
                  var metaPrompt = order.Instructions.FirstOrDefault(x => x.Key.ToLower() == column.ToLower());
                  if (metaPrompt != null)
                  {
                    if (metaPrompt.Type == "LIST")
                    {
                      var item = metaPrompt.Items.FirstOrDefault(x => x.Abbrev == metaPrompt.Value);
                      if (item != null)
                        replace = item.Description;
                    }
                    else replace = metaPrompt.Value;
                  }

                  break;
                }
              case "customer":
                {
                  var cust = order.Customers[0];
                  var properties = cust.GetType().GetProperties();
                  for (int i = 0; i < properties.Length; i++)
                  {
                    var p = properties[i];
                    if (p.Name.ToLower() == column)
                    {
                      replace = p.GetValue(cust)?.ToString() ?? "";
                    }
                  }

                  break;
                }
              case "ordertypes":
                {
                  var type = order.Types[index];
                  var properties = type.GetType().GetProperties();
                  for (int i = 0; i < properties.Length; i++)
                  {
                    var p = properties[i];
                    if (p.Name.ToLower() == column)
                    {
                      replace = p.GetValue(type)?.ToString()??"";
                    }
                  }

                  break;
                }
            }


            parameter = parameter.Replace(segment, replace);
          }

          // Cached here, so later changes to the order do not appear unless the result was empty.
          customName = parameter.ToUpper();
        }

        return customName;
      }
    }

    /// <summary>
    /// Keeps only the order, and nothing is built until a property is read.
    /// </summary>
    public OrderHeaderHelper(Order order)
    {
      this.order = order;
    }
  }
}
