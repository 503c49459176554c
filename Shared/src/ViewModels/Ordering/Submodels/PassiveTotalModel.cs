/*
 * Shows an order's totals once. At construction it copies totalHelper.Totals into the Labels and
 * Values slots without calling Calculate and without subscribing to item changes, so the display
 * doesn't update afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Ordering.Headers;
using Shared;
using Shared.Ordering.Elements;

namespace Shared.ViewModels.Ordering.Submodels
{
    public class PassiveTotalModel : TotalModel
    {

        public PassiveTotalModel(Order order) : base(order)
        {
            populate();
        }


        async void populate()
        {

            List<Shared.Ordering.Auxiliary.Total> totals = totalHelper.Totals;

            // Example: with three totals and five slots, slots 0–2 show the totals and slots 3–4
            // are blanked.
            for (int i = 0; i < Labels.Count; i++)
            {
                if (i < totals.Count)
                {
                    Labels[i] = totals[i].DisplayLabel;
                    Values[i] = totals[i].DisplayValue;
                }
                else
                {
                    Labels[i] = "";
                    Values[i] = "";
                }
            }

            NotifyPropertyChanged("Labels");
            NotifyPropertyChanged("Values");

        }

    }
}
