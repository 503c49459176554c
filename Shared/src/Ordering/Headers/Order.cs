using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Shared.Data.Repositories;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Containers;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers.Architects;
using Shared.Ordering.Helpers;
using Shared.Serializers;
using SQLite;
using static Shared.Delegates.Delegates;

namespace Shared.Ordering.Headers
{
  /// <summary>
  /// Order header; its items are held in memory, each item saving itself under the order's ID.
  /// </summary>
  public class Order : Base.Header
  {
    [Ignore]
    [JsonIgnore]
    List<Item> items { get; set; } = new List<Item>();

    /// <summary>
    /// Single callbacks (not events): the last assignment wins.
    /// </summary>
    public OnItemModifiedDelegate OnItemModified;
    public OnItemDeletedDelegate OnItemDeleted;

    [Ignore][JsonIgnore]
    public List<Total> Totals { get; set; } = new List<Total>();
    [Ignore][JsonIgnore]
    public List<Startup> Startups { get; set; } = new List<Startup>();

    public bool Temporary { get; set; }
    public string OptionTrackerData { get; set; }

    OrderOptionTracker optionTracker;

    /// <summary>
    /// Built from OptionTrackerData on first read; it writes every change back to it.
    /// </summary>
    [Ignore][JsonIgnore]
    public OrderOptionTracker OptionTracker
    {
      get
      {
        if (optionTracker == null) optionTracker = new OrderOptionTracker(this);
        return optionTracker;
      }
    }

    public string TotalBlob
    {
      get { return JSON.Serialize(Totals); }
      set { if (value != null) Totals = JSON.Deserialize<List<Total>>(value); }
    }
    public string StartupBlob
    {
      get { return JSON.Serialize(Startups); }
      set { if (value != null) Startups = JSON.Deserialize<List<Startup>>(value); }
    }

    public Order()
    {
      // The writer is set in the default constructor, so every constructor that chains to it can
      // save.
      databaseWriter = new Writer(this);
    }

    /// <summary>
    /// Creates a new order from the given architect
    /// </summary>
    public Order(Setup.Config.User user, HeaderArchitect architect) : this()
    {
      this.Customers.AddRange(architect.Customers);
      this.Types.AddRange(architect.Types);
      this.Parameters.AddRange(architect.Parameters);
      this.Totals.AddRange(architect.Totals);
      this.Startups.AddRange(architect.Startups);
      this.Shortcuts.AddRange(architect.Shortcuts);
      this.DashboardItems.AddRange(architect.DashboardItems);
      this.Temporary = architect.Temporary;
      this.DeviceId = user.DeviceId;
    }

    /// <summary>
    /// A fresh, saved order for the same customers, types and parameters, put in the header
    /// container. Used to start over after this one was deleted.
    /// </summary>
    public Order NewInstance()
    {
      Order order = new Order();
      order.Customers.AddRange(Customers);
      order.Types.AddRange(Types);
      order.Parameters.AddRange(Parameters);
      order.Totals.AddRange(Totals);
      order.Startups.AddRange(Startups);
      order.Shortcuts.AddRange(Shortcuts);
      order.DashboardItems.AddRange(DashboardItems);
      order.Instructions = JSON.Deserialize<List<Instruction>>(JSON.Serialize(Instructions));
      order.Temporary = Temporary;
      order.DeviceId = DeviceId;
      order.Save();
      HeaderContainer.All.Add(order);
      return order;
    }

    #region Items

    /// <summary>
    /// Returns the live list, deleted items included, so changes by callers affect this order.
    /// </summary>
    public List<Item> All()
    {
      return this.items;
    }

    public void Add(Item item)
    {
      items.Add(item);
    }

    public void Remove(Item item)
    {
      items.Remove(item);
    }

    /// <summary>
    /// The first item with the given number; deleted items are found only when asked for.
    /// </summary>
    public Item Find(string number, bool includeDeleted = false)
    {
      return items.FirstOrDefault(x => x.Number == number && (includeDeleted || !x.Deleted));
    }

    /// <summary>
    /// Replaces all items and points each one back to this order.
    /// </summary>
    public void Initialize(List<Item> initial)
    {
      items.Clear();

      foreach (var item in initial)
      {
        item.Order = this;
        items.Add(item);
      }
    }

    public void NotifyItemModified(Item item)
    {
      OnItemModified?.Invoke(item);
    }

    public void NotifyItemDeleted(Item item)
    {
      OnItemDeleted?.Invoke(item);
    }

    #endregion

    public class Writer : Data.Interfaces.IDatabaseWriter
    {
      private Order _order;
      // Made on first write, so loading rows does not open a repository per row.
      Repository<Order> _repository;
      Repository<Order> repository => _repository ?? (_repository = new Repository<Order>());

      public Writer(Order order)
      {
        this._order = order;
      }

      public void Save(bool applyModifiedDateTime = true)
      {
        // Locked and temporary orders are never written by Save; ForceSave skips the lock check.
        if (_order.Locked || _order.Temporary) return;
        // Exact type check keeps subclasses from saving through this repository.
        if (_order.GetType() != typeof(Order)) return;

        _order.ID = repository.Save(_order, applyModifiedDateTime);
      }

      public void ForceSave()
      {
        if (_order.Temporary) return;
        _order.ID = repository.Save(_order, applyModifiedDateTime: false);
      }

      public void Remove()
      {
        if (_order.GetType() != typeof(Order)) return;

        this.repository.Delete(_order);
      }

      public void ReportSynced()
      {
        if (_order.GetType() != typeof(Order)) return;
        repository.Update(_order);
      }
    }
  }
}
