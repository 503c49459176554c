using Shared.Ordering.Auxiliary;
using Shared.Ordering.Enums;
using Shared.Ordering.Headers;
using Xamarin.Forms;

namespace Shared.ViewModels.Ordering.Factories
{
    /// <summary>
    /// Picks the order screen's view model from the order's entry type. Types without their own
    /// view model (standard, check-in and the rest) use the plain OrderViewModel.
    /// </summary>
    public class OrderViewModelFactory
    {
        Order order;
        ParameterReader reader;

        public OrderViewModelFactory(Order order, params object[] parameters)
        {
            this.order = order;
            reader = new ParameterReader(order.Parameters);
        }

        public OrderViewModel Create(INavigation navigation)
        {
            switch (reader.TypeOfHeader)
            {
                case TypeOfHeader.Par: return new ParOrderViewModel(navigation, order);
                case TypeOfHeader.ParBuild: return new ParBuildOrderViewModel(navigation, order);
                case TypeOfHeader.ParMultipleQty: return new ParMultipleOrderViewModel(navigation, order);
                case TypeOfHeader.ParPercent: return new ParPercentOrderViewModel(navigation, order);
                case TypeOfHeader.MultipleQty: return new MultipleQtyOrderViewModel(navigation, order);
                case TypeOfHeader.Receiving: return new ReceivingViewModel(navigation, order);
                default: return new OrderViewModel(navigation, order);
            }
        }
    }
}
