/*
 * Hands the item to a background task queue instead of looking it up immediately, so the caller
 * gets control back at once.
 */
using System.Threading.Tasks;
using Shared.Background.Tasks;
using Shared.General;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Headers;
using Shared.Printing;
using Shared.Setup;
using Xamarin.Forms;

namespace Shared.Ordering.Elements.Handlers.Lookup
{
    public class QueuedLookupHandler : ILookupHandler
    {
        private Order order;
        private Settings settings;

        public QueuedLookupHandler(Order order, Settings settings)
        {
            this.order = order;
            this.settings = settings;
        }

        public async Task<bool> Lookup(Item item, double milliseconds)
        {
            BackgroundTaskHandler.Enqueue(new ItemLookupTask(settings, this.order, item, milliseconds));
            // No popup is ever shown here, so the result is always false.
            return false;
        }
    }
}
