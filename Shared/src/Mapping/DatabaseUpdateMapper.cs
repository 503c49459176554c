using Shared.Data;
using Shared.Ordering.Elements;
using Shared.Ordering.Favorites;
using Shared.Ordering.Headers;
using Shared.ServiceInterfaces;
using SQLite;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Shared.Mapping
{
    /// <summary>
    /// Brings the tables of a database kept from an earlier app version up to the running one's
    /// entities; sqlite-net adds the new columns and keeps the rows.
    /// </summary>
    public class DatabaseUpdateMapper
    {
        /// <summary>
        /// A database file exists in the data folder.
        /// </summary>
        public bool Required
        {
            get
            {
                IFileSystem fileSystem = DependencyService.Get<IFileSystem>();
                return fileSystem.FileExists(fileSystem.Path + "/bellabex.db");
            }
        }

        public async Task Update()
        {
            SQLiteConnection connection = Database.Instance.Connection;
            await Task.Run(() => connection.CreateTables(CreateFlags.None, typeof(Order), typeof(Item), typeof(AR), typeof(Payment), typeof(Favorite)));
        }
    }
}
