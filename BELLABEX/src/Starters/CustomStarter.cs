/*
 * Chooses the first page pushed when an order starts. Survey headers open a survey dashboard, a
 * header value of mileage opens a mileage report, and everything else falls back to the base
 * starter.
 */
using System;
using BELLABEX.Custom.Views;

using Shared.Ordering;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.Ordering.Starters;
using Shared.Customization;
using Shared.Extensions;
using Shared.Setup;

using Xamarin.Forms;

namespace BELLABEX.Starters
{
    public class CustomStarter : OrderStarter, ICustomStarter
    {
        public CustomStarter(INavigation navigation, Settings settings, Order order) : base(navigation, settings, order)
        {
        }

        /// <summary>
        /// Because this is async void, Start returns to its caller before the page push completes.
        /// </summary>
        public async override void Start(bool onCreation)
        {
            // A null value becomes empty so that ToLower below cannot throw. Because the
            // comparison is lowercased, MILEAGE or Mileage also matches.
            string hv = order.ParameterReader.TypeOfHeaderValue ?? "";

            // The survey check runs first, so a survey header opens the dashboard even when its
            // value is mileage.
            if (order.ParameterReader.TypeOfHeader == Shared.Ordering.Enums.TypeOfHeader.Survey)
            {
                var surveyDashboardView = new CustomSurveyDashboardView(order);
                await navigation.PushAsync(surveyDashboardView, false);
            }
            else if (hv.ToLower() == "mileage")
            {
                var view = new CustomMileageReportView(order);
                await navigation.PushAsync(view, false);
            }
            else
            {
                base.Start(onCreation);
            }
        }
    }
}
