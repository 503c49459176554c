/*
 * Shows the result of an order check as a category item list. The done button is always hidden,
 * even though true is passed to the base constructor, and the back action reads "DONE".
 */
using System.Collections.Generic;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.WebApi.Objects;
using Xamarin.Forms;
using Shared.Ordering.Elements.Auxiliary;

namespace Shared.ViewModels.Items
{
    public class CheckOrderResultItemListViewModel : CategoryItemListViewModel
    {
        public override bool ShowDoneButton => false;
        public override string BackText => "DONE";

        public CheckOrderResultItemListViewModel(INavigation navigation, Category category, Filter filter, Order order, ItemSetDisplay itemSet, List<ItemDetail> itemDetails, bool isReadOnly = false): base(navigation, category, filter, order, itemSet, itemDetails, isReadOnly, true)
        {

        }
    }
}
