/*
 * Presents the item list for a startup step as a category list, with a COMPLETE button and an
 * optional dismiss option keyed by dismissalKeyValue. Done does not navigate itself; it hands the
 * startup object to OnDone and leaves the next step to the caller.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Shared.Ordering.Headers;
using Shared.Ordering.Elements;
using Shared.WebApi.Objects;
using Shared.WebApi;
using Shared.ViewCellModels.Items;
using Shared.Commands;
using Shared.Ordering.Elements.Auxiliary;
using AirServices.DTO.Responses;
using Shared.Ordering.Auxiliary;
using Shared.Views.Ordering.Details;
using Shared.Delegates;
using Shared.Controls.Panels;

namespace Shared.ViewModels.Items
{
    public class StartupItemListViewModel : CategoryItemListViewModel
    {
        Shared.Ordering.Auxiliary.Startup startup;
        bool allowDismissal;
        string dismissalKeyValue = "";

        /// <summary>
        /// The search box never takes focus when this list is shown.
        /// </summary>
        public override bool SearchBoxFocused => false;
        public override ImageSource DoneImage
        {
            get
            {
                return ImageSource.FromResource("Shared.Resources.Images.circle_next.png");
            }
        }

        public override string DoneText => "COMPLETE";

        /// <summary>
        /// The dismiss option and its flag key are fixed at construction and exposed through the
        /// base's overridable properties.
        /// </summary>
        public override bool ShowDismissOption => allowDismissal;

        public override string DismissalKeyValue => dismissalKeyValue;

        public StartupItemListViewModel(
            INavigation navigation,
            Shared.Ordering.Auxiliary.Startup startup,
            Category category, 
            Filter filter,
            Order order,
            ItemSetDisplay itemSet,
            List<ItemDetail> itemDetails,
            bool allowDismissal,
            string dismissalKeyValue) : base(navigation, category, filter, order, itemSet, itemDetails, false, true)
        {
            this.dismissalKeyValue = dismissalKeyValue;
            this.allowDismissal = allowDismissal;
            this.startup = startup;
        }

        protected override void doneMethod()
        {
            // Passes the startup object to OnDone rather than null; nothing happens if no OnDone
            // handler is set.
            OnDone?.Invoke(this.startup);
        }
	}
}
