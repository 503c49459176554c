/*
 * Specializes SQLiteException for NOT NULL failures. When given the table mapping and the object
 * being written, it exposes which non-nullable mapped columns hold null on that object. Instances
 * come only from the static New overloads, because both constructors are protected.
 */
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace Shared.WebApi.Offline.DB
{
    public class NotNullConstraintViolationException : SQLiteException
    {
        public IEnumerable<TableMapping.Column> Columns { get; protected set; }

        protected NotNullConstraintViolationException(SQLite3.Result r, string message) : this(r, message, null, null)
        {

        }

        protected NotNullConstraintViolationException(SQLite3.Result r, string message, TableMapping mapping, object obj) : base(r, message)
        {
            if (mapping != null && obj != null)
            {
                // This is a deferred LINQ query, so it reads values from obj each time Columns is
                // enumerated, not at construction. Columns stays null when mapping or obj is null.
                this.Columns = from c in mapping.Columns
                               where !c.IsNullable && c.GetValue(obj) == null
                               select c;
            }
        }

        /// <summary>
        /// The `new` modifier hides SQLiteException.New, so calling New through this type returns
        /// the derived exception.
        /// </summary>
        public static new NotNullConstraintViolationException New(SQLite3.Result r, string message)
        {
            return new NotNullConstraintViolationException(r, message);
        }

        public static NotNullConstraintViolationException New(SQLite3.Result r, string message, TableMapping mapping, object obj)
        {
            return new NotNullConstraintViolationException(r, message, mapping, obj);
        }

        public static NotNullConstraintViolationException New(SQLiteException exception, TableMapping mapping, object obj)
        {
            return new NotNullConstraintViolationException(exception.Result, exception.Message, mapping, obj);
        }
    }
}
