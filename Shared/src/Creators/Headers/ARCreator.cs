using System.Collections.Generic;
using System.Linq;
using AirServices.DTO.Responses;
using Shared.Converters;
using Shared.General;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Containers;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers;
using Shared.Ordering.Starters;
using Shared.Setup;
using Shared.WebApi;
using Shared.WebApi.Objects;
using Xamarin.Forms;

namespace Shared.Creators.Headers
{
    /// <summary>
    /// Last step of creating an AR: loads the customer's account header lines, open invoices and
    /// instructions, saves it with one payment line per invoice and opens the AR menu.
    /// </summary>
    public class ARCreator
    {
        protected INavigation navigation;
        protected Settings settings;
        protected AR ar;

        public Delegates.Delegates.OnHeaderCreatedDelegate HeaderCreated { get; set; }

        public ARCreator(INavigation navigation, Settings settings, AR ar)
        {
            this.navigation = navigation;
            this.settings = settings;
            this.ar = ar;
        }

        /// <summary>
        /// Header rows give "label"/"value" lines; invoice rows give "number", "date",
        /// "description" and "total". async void, so callers cannot await it.
        /// </summary>
        public async void Next()
        {
            await LoadingPage.Show("retrieving account...");
            WebApiAR webApiAR = new WebApiAR(settings);
            ARDetailResponse detail = await webApiAR.Get(settings.User, ar.Customers, ar.Types);

            WebApiOrder webApiOrder = new WebApiOrder(settings);
            OrderMetaResponseRev meta = await webApiOrder.Meta(settings.User, ar.Customers, ar.Types);
            ar.Instructions = meta.Instructions ?? new List<Instruction>();

            ar.Details = detail.Headers.Select(x => new Detail(Change.ToString(x.Values, "label"), Change.ToString(x.Values, "value"))).ToList();
            // Saved first, so the payments are stored under the AR's ID.
            ar.Save();

            foreach (ARInvoice invoice in detail.Invoices)
            {
                Payment payment = new Payment()
                {
                    Number = Change.ToString(invoice.Values, "number"),
                    Date = Change.ToString(invoice.Values, "date"),
                    Description = Change.ToString(invoice.Values, "description"),
                    Total = Change.ToFloat(invoice.Values, "total"),
                    AR = ar
                };
                ar.Add(payment);
                // Nothing is paid yet, so the line is stored without asking for a sync.
                payment.Save(false);
            }

            HeaderContainer.All.Add(ar);
            await LoadingPage.Hide();

            HeaderCreated?.Invoke(ar);
            new ARStarter(navigation, settings, ar).Start();
        }
    }
}
