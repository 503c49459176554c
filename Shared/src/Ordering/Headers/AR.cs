/*
 * Keeps a header's payments and details and stores it through a nested writer. Payments exist only
 * in memory and are filled by Initialize. Details are stored as JSON text through DetailBlob. The
 * default constructor creates a Writer that saves, deletes and updates the header through a
 * Repository<AR>. The Writer acts only when the instance is exactly AR, except in ForceSave.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Shared.Data.Repositories;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Elements;
using Shared.Ordering.Headers.Architects;
using Shared.Serializers;
using SQLite;
namespace Shared.Ordering.Headers
{
  public class AR : Base.Header
  {
    /// <summary>
    /// Hidden from both SQLite and JSON, so payments are never stored with the header and must be
    /// loaded again through Initialize.
    /// </summary>
    [Ignore]
    [JsonIgnore]
    List<Payment> payments { get; set; } = new List<Payment>();
    [Ignore]
    [JsonIgnore]
    public List<Detail> Details { get; set; } = new List<Detail>();

    public AR()
    {
      // The architect constructor chains here through this(), so every instance has a writer.
      databaseWriter = new Writer(this);
    }

    /// <summary>
    /// Creates a new AR from the given architect
    /// </summary>
    public AR(Setup.Config.User user, HeaderArchitect architect) : this()
    {
      this.Customers.AddRange(architect.Customers);
      this.Types.AddRange(architect.Types);
      this.Parameters.AddRange(architect.Parameters);
      this.Shortcuts.AddRange(architect.Shortcuts);
      this.DashboardItems.AddRange(architect.DashboardItems);
      this.DeviceId = user.DeviceId;
    }

    public override string Key
    {
      get
      {
        // A non-empty OverrideKey replaces the generated key entirely.
        if (!string.IsNullOrEmpty(OverrideKey))
          return OverrideKey;

        // The hour uses "hh", a 12-hour clock, so times at 02 and 14 o'clock give the same digits
        // in the key.
        return this.ID.ToString() + "_" + this.Created.ToString("yyyyMMddhhmmssfff") + "_" + this.DeviceId;
      }
    }

    public class Writer : Data.Interfaces.IDatabaseWriter
    {
      private AR _ar;
      Repository<AR> repository = new Repository<AR>();

      public Writer(AR ar)
      {
        this._ar = ar;
      }

      public void Save(bool applyModifiedDateTime = true)
      {
        // Locked headers and subclasses are skipped without any error, so a caller cannot tell
        // whether a save happened.
        if (_ar.Locked) return;
        if (_ar.GetType() != typeof(AR)) return;

        // The repository's return value becomes the ID, so a first save gives the header its ID.
        _ar.ID = repository.Save(_ar, applyModifiedDateTime);
      }

      public void ForceSave()
      {
        // Ignores both Locked and the exact-type check, and never stamps a modified time.
        _ar.ID = repository.Save(_ar, applyModifiedDateTime: false);
      }

      public void Remove()
      {
        if (_ar.GetType() != typeof(AR)) return;

        this.repository.Delete(_ar);
      }

      public void ReportSynced()
      {
        if (_ar.GetType() != typeof(AR)) return;
        repository.Update(_ar);
      }
    }

    public string DetailBlob
    {
      get
      {
        return JSON.Serialize(Details);
      }
      set
      {
        // A null value keeps the current Details list instead of clearing it.
        if (value != null)
          Details = JSON.Deserialize<List<Detail>>(value);
      }
    }

    public float Cash { get; set; }
    public float Check { get; set; }
    public string CheckNumber { get; set; }

    public float Total { get; set; }
    public float Applied { get; set; }

    public Payment Find(string invoice)
    {
      // Returns null when no payment has that invoice number.
      return payments.FirstOrDefault(x => x.Number == invoice);
    }
    public void Add(Payment payment)
    {
      payments.Add(payment);
    }
    public void Remove(Payment payment)
    {
      payments.Remove(payment);
    }
    public void Initialize(List<Payment> initial)
    {
      payments.Clear();

      foreach (var p in initial)
      {
        // Each payment gets a reference back to this header before it is added, replacing any
        // earlier contents.
        p.AR = this;
        payments.Add(p);
      }
    }
    public List<Payment> All()
    {
      // Returns the field itself, so changes made by the caller alter this header's payments.
      return this.payments;
    }
  }
}
