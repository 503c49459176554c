using Shared.Controls.Pages;
using Shared.Ordering.Headers;

namespace Shared.Views.Ordering.Factories
{
    /// <summary>
    /// Builds the order screen. Extra parameters, such as the check-in package being worked, are
    /// handed on to the view model factory.
    /// </summary>
    public static class OrderViewFactory
    {
        public static MOBIContentPage Create(Order order, params object[] parameters)
        {
            return new OrderView(order, parameters);
        }
    }
}
