/*
 * Lists an order's favorite items. The base constructor receives the navigation, order and item
 * set, and constructItemList builds the entries from the details. The header always reads
 * "FAVORITES" and the search box is never focused.
 */
using System.Collections.Generic;
using Shared.ViewModels.Base;
using Shared.Ordering.Headers;
using Shared.WebApi.Objects;
using Shared.Ordering.Elements.Auxiliary;
using Xamarin.Forms;

namespace Shared.ViewModels.Items
{
    public class FavoriteItemListViewModel : ItemListViewModel
    {
        public override bool SearchBoxFocused => false;

        public FavoriteItemListViewModel(INavigation navigation, Order order, ItemSetDisplay itemSet,List <ItemDetail> itemDetails)  : base(navigation, order, itemSet)
        {
            constructItemList(itemDetails);
        }

        public override string SecondaryHeaderDisplayString { get { return "FAVORITES"; } }

    }
}
