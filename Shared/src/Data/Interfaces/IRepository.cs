/*
 * Declares generic list, single lookup by long id, insert, update and delete operations over
 * DatabaseEntity types.
 */
using Shared.Data.Objects;
using System.Collections.Generic;

namespace Shared.Data.Interfaces
{
    public interface IRepository<T> where T : DatabaseEntity
    {
        List<T> Get();
        T Get(long id);
        long Insert(T entity);
        long Update(T entity);
        void Delete(T entity);
    }
}
