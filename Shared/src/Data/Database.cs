/*
 * Lazily created singleton that owns the SQLite connection to one database file under the platform
 * file-system path.
 */
using Shared.ServiceInterfaces;
using SQLite;
using System;
using Xamarin.Forms;

namespace Shared.Data
{
	public class Database
	{
		private static Database instance;

		public static Database Instance
		{
			get
			{
				if (instance == null) instance = new Database();
				return instance;
			}
			set => instance = value;
		}

		/// <summary>
		/// Drops the tables and deletes the file, then clears the singleton so that the next
		/// Instance read opens a new file.
		/// </summary>
		public static void Kill()
		{
			instance.Reset();
			instance = null;
		}

		public SQLiteConnection Connection { get; private set; }

		IFileSystem FileSystem = DependencyService.Get<IFileSystem>(DependencyFetchTarget.GlobalInstance);

		public Database()
		{
            string path = FileSystem.Path + "/bellabex.db";
            Connection = new SQLiteConnection(path);
            // A call on a locked database waits up to one second before it fails.
            Connection.BusyTimeout = TimeSpan.FromMilliseconds(1000);
        }

		/// <summary>
		/// Fully restart the database from file drive
		/// </summary>
		public void Reset()
		{
			// Dropping tables needs the open connection, so it happens before Close; after Reset,
			// this instance's connection stays closed.
			foreach(TableMapping table in Connection.TableMappings)
			{
				Connection.DropTable(table);
			}

			Connection.Close();

			string path = FileSystem.Path + "/bellabex.db";
			bool exists = FileSystem.FileExists(path);
			FileSystem.Delete(path);
			exists = FileSystem.FileExists(path);
		}
	}
}
