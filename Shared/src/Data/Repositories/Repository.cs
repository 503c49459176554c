/*
 * Generic data access for one DatabaseEntity type over a shared SQLite connection. Constructing a
 * repository creates the table for T if needed. The query, save and delete methods then run
 * through the Connection of the Database it was given, which is the singleton by default.
 */
using Shared.Data.Interfaces;
using Shared.Data.Objects;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Shared.Data.Repositories
{
	/// <summary>
	/// Manages all database entries corresponding to the given database entity
	/// </summary>
	public class Repository<T> : IRepository<T> where T : DatabaseEntity, new()
	{
		static object databaseLocker = new object();

		/// <summary>
		/// Shortcut to the active database connection
		/// </summary>
		private SQLiteConnection connection
		{
			get
			{
				return _database?.Connection;
			}
		}
		
		private Database _database;

		public Repository() : this(Database.Instance)
		{
			
		}

		public Repository(Database database)
		{
			_database = database;
            Construct();
		}

		public void Construct()
		{
			// sqlite-net's CreateTable creates the table if it is absent and adds columns for new
			// properties, so it can run on every construction.
			connection.CreateTable<T>();
		}
		
		public List<T> Get()
		{
			return connection.Table<T>().ToList();
		}

		/// <summary>
		/// A call with no arguments resolves to the parameterless Get above, so this overload is
		/// reached only with an argument.
		/// </summary>
		public List<T> Get(Expression<Func<T, bool>> predicate = null)
		{
			TableQuery<T> query = connection.Table<T>();
			if (predicate != null) query = query.Where(predicate);
			return query.ToList();
		}

		public TableQuery<T> GetTableQuery(Expression<Func<T, bool>> predicate = null)
		{
			TableQuery<T> query = connection.Table<T>();
			if (predicate != null) query = query.Where(predicate);
			return query;
		}

		/// <summary>
		/// Runs raw SQL and maps each result row onto T by column name.
		/// </summary>
		public List<T> Test(string query)
		{
			return connection.Query<T>(query);
		}

		/// <summary>
		/// Looks up a row by primary key and returns null when no row has that id.
		/// </summary>
		public T Get(long id)
		{
			return connection.Find<T>(id);
		}

		public T Find(Expression<Func<T, bool>> predicate = null)
		{
			TableQuery<T> query = connection.Table<T>();
			if (predicate != null) query = query.Where(predicate);
			return query.FirstOrDefault();
		}

		/// <summary>
		/// An ID of 0 or less means the entity is not stored yet, so it is inserted and sqlite-net
		/// writes the auto-incremented key back into ID. Any other ID updates that row. Modified is
		/// set to local time only when asked.
		/// </summary>
		public long Save(T entity, bool applyModifiedDateTime)
		{
			if (applyModifiedDateTime) entity.Modified = DateTime.Now;
			if (entity.ID <= 0) entity.ID = Insert(entity);
			else entity.ID = Update(entity);
			return entity.ID;
		}

		public long Insert(T entity)
		{
			connection.Insert(entity);
			return entity.ID;
		}

		public long Update(T entity)
		{
			connection.Update(entity);
			return entity.ID;
		}

		public void Delete(T entity)
		{
			connection.Delete(entity);
		}

		public void Delete(Expression<Func<T, bool>> predicate = null)
		{
			TableQuery<T> query = connection.Table<T>();
			// With a null predicate nothing is deleted.
			if (predicate != null) query.Delete(predicate);
		}
	}
}
