using System.Collections.Generic;
using SQLite;

namespace Shared.WebApi.Offline.DB
{
	/// <summary>
	/// sqlite-net's command plus ExecuteQuery(), which returns each row as column name to value
	/// (long, double, string, byte[] or null) for scripts whose columns no class describes.
	/// </summary>
	public class SQLiteCommand : SQLite.SQLiteCommand
	{
		private readonly SQLite.SQLiteConnection connection;

		public SQLiteCommand(SQLite.SQLiteConnection connection) : base(connection)
		{
			this.connection = connection;
		}

		/// <summary>
		/// Runs CommandText as it stands. Column names are matched ignoring case; a repeated name
		/// keeps its last value.
		/// </summary>
		public List<Dictionary<string, object>> ExecuteQuery()
		{
			List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
			var statement = SQLite3.Prepare2(connection.Handle, CommandText);
			try
			{
				int columns = SQLite3.ColumnCount(statement);
				SQLite3.Result result;
				while ((result = SQLite3.Step(statement)) == SQLite3.Result.Row)
				{
					Dictionary<string, object> row = new Dictionary<string, object>(System.StringComparer.OrdinalIgnoreCase);
					for (int i = 0; i < columns; i++)
					{
						object value = null;
						switch (SQLite3.ColumnType(statement, i))
						{
							case SQLite3.ColType.Integer: value = SQLite3.ColumnInt64(statement, i); break;
							case SQLite3.ColType.Float: value = SQLite3.ColumnDouble(statement, i); break;
							case SQLite3.ColType.Text: value = SQLite3.ColumnString(statement, i); break;
							case SQLite3.ColType.Blob: value = SQLite3.ColumnByteArray(statement, i); break;
						}
						row[SQLite3.ColumnName16(statement, i)] = value;
					}
					rows.Add(row);
				}
				if (result != SQLite3.Result.Done)
				{
					throw SQLiteException.New(result, SQLite3.GetErrmsg(connection.Handle));
				}
			}
			finally
			{
				SQLite3.Finalize(statement);
			}
			return rows;
		}
	}
}
