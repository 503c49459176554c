using Newtonsoft.Json;
using Shared.Data.Interfaces;
using Shared.Serializers;
using SQLite;
using System;
using Xamarin.Forms;

namespace Shared.Data.Objects
{
	/// <summary>
	/// A database entity is any object which can be saved to disk according to its type.
	/// 
	/// Database entities have an ID which is the primary key for that type of table, and
	/// specifies their unique ID for that object type.
	/// </summary>
	public class DatabaseEntity
	{
		/// <summary>
		/// Set by the database on insert. It is left out of JSON, so a deserialized entity starts
		/// at 0, and Save treats that as new.
		/// </summary>
		[PrimaryKey, AutoIncrement, JsonIgnore]
		public long ID { get; set; }
		public long OverrideID { get; set; }
		public bool Deleted { get; set; }
		public DateTime Created { get; set; }
		public DateTime Modified { get; set; }

		protected IDatabaseWriter databaseWriter;
	}
}
