/*
 * Builds the list of order and AR headers the user can pick for sending, then passes the picked
 * headers to the multi-send screen. The constructor first chooses which headers to offer. On a
 * dashboard home screen that has a default header and has multiple sending turned off, only the
 * default header is offered; otherwise every passed header is. Deleted headers are dropped, and so
 * are orders with no items unless they are surveys. Tapping a complete cell toggles it, Send is
 * enabled while any cell is selected, and Back pops the page.
 */
using Shared.Commands;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Enums;
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Base;
using Shared.Setup;
using Shared.ViewCellModels.Headers;
using Shared.ViewCellModels.Sending;
using Shared.Views.Sending;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Shared.ViewModels.Sending
{
    public class SelectViewModel : Base.BaseViewModel
    {
        //Overrides
        public override string SecondaryHeaderDisplayString
        {
            get { return "ORDERS TO SUBMIT"; }
        }

        //Standard
        private Page callingView;
        /// <summary>
        /// Passed on unchanged to SendMultipleView, and also used in the constructor to decide
        /// which cells start out selected.
        /// </summary>
        private Header defaultHeader;
        /// <summary>
        /// The headers actually offered, filled once in the constructor either from the default
        /// header alone or from the whole passed list.
        /// </summary>
        private List<Header> headers = new List<Header>();

        public TapCommand BackCommand { get; set; }
        public TapCommand SendCommand { get; set; }
        public TapCommand HeaderTappedCommand { get; set; }

        /// <summary>
        /// Bound cells, one per offered header that passes the filters below; each cell's Selected
        /// flag decides whether that header is sent.
        /// </summary>
        public ObservableCollection<HeaderViewCellModel> Headers { get; set; } = new ObservableCollection<HeaderViewCellModel>();

        public SelectViewModel(INavigation navigation, List<Header> _headers, Header defaultHeader, Page callingView) : base(navigation)
        {
            this.callingView = callingView;
            this.defaultHeader = defaultHeader;

            var reader = new SettingsReader(this.settings);

            // Example: HomeScreen "dashboard", a non-null defaultHeader and DashSendMultiple false
            // give a one-entry list; if defaultHeader is null, the full list is used even on the
            // dashboard.
            if (reader.HomeScreen == "dashboard" && defaultHeader != null && !reader.DashSendMultiple)
            {
                this.headers.Add(defaultHeader);
            }
            else
            {
                this.headers.AddRange(_headers);
            }

            foreach (Header header in this.headers)
            {
                if (header.Deleted)
                {
                    continue;
                }

                // Exact type comparison: only headers whose runtime type is AR itself take this
                // branch; every other header goes down the Order path below.
                if (header.GetType() == typeof(AR))
                {
                    var arCell = new SelectARViewCellModel(header as AR);

                    // Incomplete cells never start selected; with no default header every complete
                    // cell is preselected, otherwise only the default header's cell is.
                    if (!arCell.Incomplete && (defaultHeader == null || header == defaultHeader))
                    {
                        arCell.Selected = true;
                    }

                    this.Headers.Add(arCell);
                    continue;
                }

                Order order = header as Order;
                ParameterReader parameters = new ParameterReader(order.Parameters);

                // An order with zero items is left out unless its parameters mark it as a survey,
                // which is listed even when empty.
                if (order.All().Count == 0 && parameters.TypeOfHeader != TypeOfHeader.Survey)
                {
                    continue;
                }

                var orderCell = new SelectOrderViewCellModel(order);

                if (!orderCell.Incomplete && (defaultHeader == null || header == defaultHeader))
                {
                    orderCell.Selected = true;
                }

                this.Headers.Add(orderCell);
            }

            this.BackCommand = new TapCommand(backMethod, 1000);
            this.SendCommand = new TapCommand(sendMethod, sendCanExecute, 1000);
            this.HeaderTappedCommand = new TapCommand(headerTappedMethod, 1000);
        }

        /// <summary>
        /// Receives the tapped cell; a null argument is ignored, and incomplete cells cannot be
        /// toggled, so they never become selected.
        /// </summary>
        private void headerTappedMethod(object obj)
        {
            if (obj == null)
            {
                return;
            }

            var cell = obj as HeaderViewCellModel;

            if (cell.Incomplete)
            {
                return;
            }

            cell.Selected = !cell.Selected;
        }

        private void backMethod()
        {
            this.navigation.PopAsync(false);
        }

        /// <summary>
        /// True while at least one cell is selected.
        /// </summary>
        private bool sendCanExecute()
        {
            return this.Headers.Any(x => x.Selected);
        }

        /// <summary>
        /// Collects the Header behind each selected cell in list order and pushes SendMultipleView
        /// on top of this page, with the default header and calling view passed through.
        /// </summary>
        private void sendMethod()
        {
            var selected = this.Headers.Where(x => x.Selected).ToList();
            var selectedHeaders = new List<Header>();

            foreach (HeaderViewCellModel cell in selected)
            {
                selectedHeaders.Add(cell.Header);
            }

            var view = new SendMultipleView(selectedHeaders, this.defaultHeader, this.callingView);
            this.navigation.PushAsync(view, false);
        }
    }
}
