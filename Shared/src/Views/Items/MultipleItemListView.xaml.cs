/*
 * Shows an order's item details through its own view model and forwards that model's back and done
 * callbacks to OnCancelled, passing the item, and OnCompleted, passing null.
 */
using System.Collections.Generic;
using Shared.Ordering.Elements;
using Shared.Ordering.Elements.Auxiliary;
using Shared.Ordering.Headers;
using Shared.ViewModels.Items;
using static Shared.Delegates.Delegates;

namespace Shared.Views.Items
{
    public class MultipleItemListView : ItemListView
    {
        public OnDoneDelegate OnCompleted;
        public OnDoneDelegate OnCancelled;

        public MultipleItemListView(Order order, Item item, List<ItemDetail> itemDetails) : base(order, null, itemDetails)
        {
            // The item goes only to this view model; the base constructor received null for it.
            MultipleItemListViewModel viewModel = new MultipleItemListViewModel(Navigation, order, item, itemDetails);
            BindingContext = viewModel;
            viewModel.OnBack = () =>
            {
                OnCancelled?.Invoke(item);
            };
            viewModel.OnDone = (obj) =>
            {
                OnCompleted?.Invoke(null);
            };
        }
    }
}
