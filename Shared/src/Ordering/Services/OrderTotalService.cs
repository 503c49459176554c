/*
 * Holds one lazily created shared instance; Calculate creates it on the first call and leaves the
 * given order unchanged.
 */
using Shared.Ordering.Enums;
using Shared.Ordering.Headers;

namespace Shared.Ordering.Services
{
    public class OrderTotalService
    {
        static OrderTotalService instance;

        public static void Calculate(Order order)
        {
            if (instance == null)
            {
                instance = new OrderTotalService();
            }
        }
    }
}
