using System.Collections.Generic;
using System.Linq;
using Shared.Data.Repositories;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers;
using Shared.Ordering.Headers.Base;
using Shared.Setup;

namespace Shared.Ordering.Containers
{
  /// <summary>
  /// The headers (orders and ARs) the app works with, loaded from the database with their items
  /// and payments.
  /// </summary>
  public static class HeaderContainer
  {
    public static List<Header> All { get; private set; } = new List<Header>();

    /// <summary>
    /// Reloads the list from the database in stored order. A header already held keeps its
    /// instance, so screens holding it stay in step; headers no longer stored drop out.
    /// </summary>
    public static void Populate(Settings settings)
    {
      List<Header> headers = new List<Header>();

      Repository<Item> itemRepository = new Repository<Item>();
      foreach (Order stored in new Repository<Order>().Get())
      {
        Order order = All.FirstOrDefault(x => x.GetType() == typeof(Order) && x.ID == stored.ID) as Order;
        if (order == null)
        {
          order = stored;
          order.Initialize(itemRepository.Get(x => x.ParentID == order.ID));
        }
        headers.Add(order);
      }

      Repository<Payment> paymentRepository = new Repository<Payment>();
      foreach (AR stored in new Repository<AR>().Get())
      {
        AR ar = All.FirstOrDefault(x => x.GetType() == typeof(AR) && x.ID == stored.ID) as AR;
        if (ar == null)
        {
          ar = stored;
          ar.Initialize(paymentRepository.Get(x => x.ParentID == ar.ID));
        }
        headers.Add(ar);
      }

      All = headers.OrderBy(x => x.Created).ToList();
    }

    public static void Remove(Header header)
    {
      All.Remove(header);
    }

    public static void Clear()
    {
      All.Clear();
    }
  }
}
