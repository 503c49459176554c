/*
 * Keeps an order's total labels and values current. It computes them on construction and again
 * whenever the order reports a modified item, through the single OnItemModified hook it assigns on
 * the order. requestCalculation leads to update, which runs totalHelper with the optional filter
 * and copies the results into the fixed Labels and Values slots.
 */
using System;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Filters;
using Shared.Ordering.Helpers;
using Shared.Delegates;
using Shared;
using Shared.Ordering.Headers;
using Shared.Ordering.Elements;

namespace Shared.ViewModels.Ordering.Submodels
{
    public class LiveTotalModel : TotalModel
    {

        CheckInFilterItem filter;

        DateTime lastCalculationTime;

        public LiveTotalModel(Order order) : this(order, null)
        {
        }

        public LiveTotalModel(Order order, CheckInFilterItem filter) : base(order)
        {
            this.filter = filter;
            requestCalculation();
            // Plain assignment replaces any handler already on the order, so only the most
            // recently built or rebound model follows modifications.
            order.OnItemModified = OnItemModified;
        }

        void OnItemModified(Item item)
        {
            requestCalculation();
        }

        async void requestCalculation()
        {
            DateTime now = DateTime.Now;
            calculate(now);
        }

        private void calculate(DateTime calculationCallAt)
        {
            update();
        }

        private async void update()
        {

            totalHelper.Calculate( filter);
            totalHelper.Apply();

            System.Collections.Generic.List<Total> totals = totalHelper.Totals;


            // Totals fill the slots in order. Slots past the last total are blanked, and totals
            // beyond Labels.Count are not shown.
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

        /// <summary>
        /// Reattaches after another handler has taken the hook. If this model is already attached
        /// it does nothing; otherwise it recalculates and assigns itself again.
        /// </summary>
        public void Rebind()
        {
            if (order.OnItemModified == OnItemModified) return;
            requestCalculation();
            order.OnItemModified = OnItemModified;
        }

    }
}
