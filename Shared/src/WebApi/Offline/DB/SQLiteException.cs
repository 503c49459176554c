/*
 * Exception that carries the SQLite3.Result code next to its message; callers build it through New
 * because the constructor is protected.
 */
using SQLite;

namespace Shared.WebApi.Offline.DB
{
    public class SQLiteException : System.Exception
    {
        public SQLite3.Result Result { get; private set; }

        protected SQLiteException(SQLite3.Result r, string message) : base(message)
        {
            Result = r;
        }

        public static SQLiteException New(SQLite3.Result r, string message)
        {
            return new SQLiteException(r, message);
        }
    }
}
