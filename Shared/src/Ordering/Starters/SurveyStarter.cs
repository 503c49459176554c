/*
 * Starts a survey by pushing a survey view for the order onto the navigation stack. Unlike the
 * order starter, it does not check connectivity or refresh parameters first.
 */
using System;
using System.Resources;
using System.Threading.Tasks;
using Shared.Connectivity;
using Shared.Controls.Pages;
using Shared.Delegates;
using Shared.General;
using Shared.Helpers;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Enums;
using Shared.Ordering.Headers;
using Shared.Ordering.Services;
using Shared.Setup;
using Shared.Views.Instructions;
using Shared.Views.Items;
using Shared.Views.Ordering.Factories;
using Shared.WebApi;
using Shared.WebApi.Objects;
using Xamarin.Forms;
using Filter = Shared.WebApi.Objects.Filter;

namespace Shared.Ordering.Starters
{
    public class SurveyStarter
    {
        protected INavigation navigation;
        protected Order order;
        protected Settings settings;

        public SurveyStarter(INavigation navigation, Settings settings, Order order)
        {
            this.navigation = navigation;
            this.order = order;
            this.settings = settings;
        }

        /// <summary>
        /// Async void, so callers cannot await completion or catch exceptions from the navigation.
        /// </summary>
        public virtual async void Start()
        {
            await ShowOrderView();
        }

        public async Task ShowOrderView()
        {
            var doc = new SurveyView(order);
            // The page is pushed without animation.
            await navigation.PushAsync(doc, false);
        }
    }
}
