/*
 * Answers two yes/no questions about an item's check-in progress, using its ordered quantity and
 * the check-in quantity held in its details.
 */
using Shared.Ordering.Elements;

namespace Shared.Ordering.Helpers
{
    public class CheckInHelper
    {
        public bool CompletedExact(Item item)
        {
            // With no details there is nothing to compare against, so the result is false.
            if (item.Details != null)
            {
                if (item.Qty == item.Details.CheckInQty)
                {
                    return true;
                }
            }

            return false;
        }

        public bool Started(Item item)
        {
            // Only a positive quantity counts as started; zero or negative gives false.
            if (item.Qty > 0)
                return true;
            return false;
        }
    }
}
