namespace Shared.WebApi.Offline.DB
{
	/// <summary>
	/// sqlite-net's connection, handing out the SQLiteCommand of this namespace so that procedure
	/// scripts can read untyped rows.
	/// </summary>
	public class SQLiteConnection : SQLite.SQLiteConnection
	{
		public SQLiteConnection(string databasePath, bool storeDateTimeAsTicks = true) : base(databasePath, storeDateTimeAsTicks)
		{
		}

		public new SQLiteCommand CreateCommand(string cmdText, params object[] ps)
		{
			return (SQLiteCommand)base.CreateCommand(cmdText, ps);
		}

		protected override SQLite.SQLiteCommand NewCommand()
		{
			return new SQLiteCommand(this);
		}
	}
}
