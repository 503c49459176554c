using Shared.Data.Repositories;
using Shared.Ordering.Elements;

namespace Shared.Ordering.Favorites.Helpers
{
    /// <summary>
    /// Reads and sets the favourite mark of an item for the first customer of its order. An item
    /// without an order or customer is never a favourite.
    /// </summary>
    public class FavoriteHelper
    {
        private Item item;

        public FavoriteHelper(Item item)
        {
            this.item = item;
        }

        private string customer
        {
            get
            {
                if (item.Order == null || item.Order.Customers.Count == 0) return null;
                return item.Order.Customers[0].Number;
            }
        }

        private Favorite find()
        {
            string c = customer;
            if (c == null) return null;
            string number = item.Number;
            return new Repository<Favorite>().Find(x => x.Customer == c && x.Item == number);
        }

        public bool IsFavorite
        {
            get
            {
                Favorite favorite = find();
                return favorite != null && favorite.IsFavorite;
            }
        }

        /// <summary>
        /// Stores the mark and queues it for sending.
        /// </summary>
        public void SetFavorite(bool isFavorite)
        {
            if (customer == null) return;

            Favorite favorite = find() ?? new Favorite { Customer = customer, Item = item.Number, Created = System.DateTime.Now };
            favorite.IsFavorite = isFavorite;
            favorite.Save();
        }
    }
}
