/*
 * Reads the header type from the order's parameters and, on each Create, builds the detail view
 * model that matches it. The same navigation, order, item and pop-up flag are passed to each one.
 */
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements;
using Shared.Ordering.Enums;
using Shared.Ordering.Headers;
using Xamarin.Forms;

namespace Shared.ViewModels.Ordering.Factories
{
    /// <summary>
    /// Picks the detail screen's view model from the order's entry type; every type without its
    /// own detail model uses the plain DetailViewModel.
    /// </summary>
    public class DetailViewModelFactory
    {
        Order order;
        ParameterReader reader;

        public DetailViewModelFactory(Order order)
        {
            this.order = order;
            // The order must be non-null, since its Parameters are read here.
            reader = new ParameterReader(order.Parameters);
        }

        public DetailViewModel Create(INavigation navigation, Item item, bool postLookupPopUp = false)
        {
            // Any header type not listed here falls back to the plain DetailViewModel.
            switch (reader.TypeOfHeader)
            {
                case TypeOfHeader.Par: return new ParOrderDetailViewModel(navigation, order, item, postLookupPopUp);
                case TypeOfHeader.ParBuild: return new ParBuildOrderDetailViewModel(navigation, order, item, postLookupPopUp);
                case TypeOfHeader.ParMultipleQty: return new ParMultipleDetailViewModel(navigation, order, item, postLookupPopUp);
                case TypeOfHeader.ParPercent: return new ParPercentDetailViewModel(navigation, order, item, postLookupPopUp);
                case TypeOfHeader.MultipleQty: return new MultipleQtyDetailViewModel(navigation, order, item, postLookupPopUp);
                default: return new DetailViewModel(navigation, order, item, postLookupPopUp);
            }
        }
    }
}
