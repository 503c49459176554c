using Shared.Controls.ItemTiles.Factories;
using Shared.Ordering.Headers;
using Xamarin.Forms;

namespace Shared.ViewCells.Items.Factories
{
    /// <summary>
    /// Builds the row for an order's item lists: the customizer's own cell when it supplies one,
    /// otherwise a cell holding the tile chosen for the order by ItemTileFactory.
    /// </summary>
    public class ItemViewCellFactory
    {
        Order order;

        public ItemViewCellFactory(Order order)
        {
            this.order = order;
        }

        public ViewCell Create()
        {
            if (App.Customizer != null)
            {
                ViewCell cell = App.Customizer.GetItemViewCell();
                if (cell != null)
                {
                    return cell;
                }
            }

            return new ViewCell() { View = new ItemTileFactory(order).Create() };
        }
    }
}
