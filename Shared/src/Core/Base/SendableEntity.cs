using System;
using Newtonsoft.Json;
using Shared.Background.Tasks;
using Shared.Data.Objects;
using SQLite;

namespace Shared.Core.Base
{
	/// <summary>
	/// A database entity that is also sent to the server. It needs a sync while it was modified
	/// after the start of its last successful send.
	/// </summary>
	public class SendableEntity : DatabaseEntity
	{
		public DateTime Synced { get; set; }

		[Ignore, JsonIgnore]
		public bool RequiresSync
		{
			get { return Modified > Synced; }
		}

		/// <summary>
		/// Queues the background send of this entity.
		/// </summary>
		public virtual void Sync()
		{
			BackgroundTaskHandler.Enqueue(this);
		}

		/// <summary>
		/// Records a send that started at the given time; changes made after it still need a sync.
		/// </summary>
		public virtual void ReportSynced(DateTime startedAt)
		{
			Synced = startedAt;
			if (databaseWriter != null) databaseWriter.ReportSynced();
		}
	}
}
