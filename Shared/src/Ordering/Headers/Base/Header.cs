using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Shared.Core.Base;
using Shared.Dashboard;
using Shared.Helpers.Ordering;
using Shared.Ordering.Auxiliary;
using Shared.Serializers;
using SQLite;

namespace Shared.Ordering.Headers.Base
{
  /// <summary>
  /// Common part of every header (order or AR): who and what it is for, its parameters and
  /// instructions, and its send state. Lists are kept in the database as JSON text. Like items,
  /// a header needs a sync while it was modified after its last send (SendableEntity).
  /// </summary>
  public abstract class Header : SendableEntity
  {
    public Header()
    {
      Created = DateTime.Now;
      HumanRedableId = IdGenerator.CreateHumanReadable();
    }

    #region Lists

    [Ignore][JsonIgnore]
    public List<Customer> Customers { get; set; } = new List<Customer>();
    [Ignore][JsonIgnore]
    public List<Auxiliary.Type> Types { get; set; } = new List<Auxiliary.Type>();
    [Ignore][JsonIgnore]
    public List<Instruction> Instructions { get; set; } = new List<Instruction>();
    [Ignore][JsonIgnore]
    public List<Alert> Alerts { get; set; } = new List<Alert>();
    [Ignore][JsonIgnore]
    public List<Shortcut> Shortcuts { get; set; } = new List<Shortcut>();
    [Ignore][JsonIgnore]
    public List<DashboardItem> DashboardItems { get; set; } = new List<DashboardItem>();

    List<Parameter> parameters = new List<Parameter>();
    ParameterReader parameterReader;

    /// <summary>
    /// Replacing the list drops the cached reader, so the next read of ParameterReader sees it.
    /// </summary>
    [Ignore][JsonIgnore]
    public List<Parameter> Parameters
    {
      get { return parameters; }
      set { parameters = value ?? new List<Parameter>(); parameterReader = null; }
    }

    [Ignore][JsonIgnore]
    public ParameterReader ParameterReader
    {
      get
      {
        if (parameterReader == null) parameterReader = new ParameterReader(Parameters);
        return parameterReader;
      }
      set { parameterReader = value; }
    }

    #endregion
    #region Stored values

    public string DeviceId { get; set; }
    public string HumanRedableId { get; set; }
    public string OverrideKey { get; set; }
    public string ConfirmationNumber { get; set; }
    public DateTime SentOn { get; set; }
    public bool Locked { get; set; }

    /// <summary>
    /// The lists go to the database as JSON text; a null value leaves the current list unchanged.
    /// </summary>
    public string CustomerBlob
    {
      get { return JSON.Serialize(Customers); }
      set { if (value != null) Customers = JSON.Deserialize<List<Customer>>(value); }
    }
    public string TypeBlob
    {
      get { return JSON.Serialize(Types); }
      set { if (value != null) Types = JSON.Deserialize<List<Auxiliary.Type>>(value); }
    }
    public string ParameterBlob
    {
      get { return JSON.Serialize(Parameters); }
      set { if (value != null) Parameters = JSON.Deserialize<List<Parameter>>(value); }
    }
    public string InstructionBlob
    {
      get { return JSON.Serialize(Instructions); }
      set { if (value != null) Instructions = JSON.Deserialize<List<Instruction>>(value); }
    }
    public string AlertBlob
    {
      get { return JSON.Serialize(Alerts); }
      set { if (value != null) Alerts = JSON.Deserialize<List<Alert>>(value); }
    }
    public string ShortcutBlob
    {
      get { return JSON.Serialize(Shortcuts); }
      set { if (value != null) Shortcuts = JSON.Deserialize<List<Shortcut>>(value); }
    }
    public string DashboardItemBlob
    {
      get { return JSON.Serialize(DashboardItems); }
      set { if (value != null) DashboardItems = JSON.Deserialize<List<DashboardItem>>(value); }
    }

    #endregion
    #region State

    /// <summary>
    /// A header counts as sent once the server has given it a confirmation number.
    /// </summary>
    public bool Sent
    {
      get { return !string.IsNullOrEmpty(ConfirmationNumber); }
    }

    /// <summary>
    /// True while a required instruction has no value.
    /// </summary>
    public bool Incomplete
    {
      get { return Instructions.Any(x => x.Required && string.IsNullOrEmpty(x.Value)); }
    }

    /// <summary>
    /// True while an instruction flagged as an alert has no value.
    /// </summary>
    public bool Warnings
    {
      get { return Instructions.Any(x => x.Alert && string.IsNullOrEmpty(x.Value)); }
    }

    /// <summary>
    /// The key is ID, created time and device, unless an override key is set.
    /// </summary>
    public virtual string Key
    {
      get
      {
        if (!string.IsNullOrEmpty(OverrideKey))
          return OverrideKey;

        return this.ID.ToString() + "_" + this.Created.ToString("yyyyMMddhhmmssfff") + "_" + this.DeviceId;
      }
    }

    public bool HasCustomerLike(Customer customer)
    {
      return customer != null && Customers.Any(x => x.Number == customer.Number);
    }

    public bool HasTypeLike(Auxiliary.Type type)
    {
      return type != null && Types.Any(x => x.Key == type.Key && x.Value == type.Value);
    }

    #endregion
    #region Saving

    /// <summary>
    /// A locked header is not written. Saving with applyModifiedDateTime stamps Modified, so the
    /// header needs a sync, and queues it for the background sync.
    /// </summary>
    public virtual void Save(bool applyModifiedDateTime = true)
    {
      if (Locked) return;

      databaseWriter?.Save(applyModifiedDateTime);
      if (applyModifiedDateTime) Sync();
    }

    /// <summary>
    /// Writes even a locked header, without touching Modified.
    /// </summary>
    public void ForceSave()
    {
      databaseWriter?.ForceSave();
    }

    public void Lock()
    {
      Locked = true;
      ForceSave();
    }

    #endregion
  }
}
