/*
 * Generic async SQLite repository contract for table types with a parameterless constructor,
 * covering reads by key or predicate, inserts, updates and deletes, and variants that also handle
 * related rows through WithChildren operations. Every method takes recIteration, which defaults to
 * 1.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuasaLio.DAL
{
    public interface IRepository<T> where T : class, new()
    {
        Task<List<T>> Get(int recIteration = 1);
        Task<T> Get(object pk, int recIteration = 1);
        /// <summary>
        /// Both expressions default to null; TValue is the type of the ordering key.
        /// </summary>
        Task<List<T>> Get<TValue>(System.Linq.Expressions.Expression<Func<T, bool>> predicate = null, System.Linq.Expressions.Expression<Func<T, TValue>> orderBy = null, int recIteration = 1);
        Task<T> Get(System.Linq.Expressions.Expression<Func<T, bool>> predicate, int recIteration = 1);
        /// <summary>
        /// Returns the SQLite-net AsyncTableQuery, so callers can compose further filters and
        /// ordering before running the query.
        /// </summary>
        SQLite.AsyncTableQuery<T> AsQueryable();
        Task<int> Insert(T entity, int recIteration = 1);
        Task<int> Update(T entity, int recIteration = 1);
        Task<int> Delete(T entity, int recIteration = 1);
        Task DeleteAllFromTable(int recIteration = 1);
        Task InsertWithChildren(T entity, int recIteration = 1);
        Task<T> GetWithChildren(object pk, int recIteration = 1);
        Task UpdateWithChildren(T entity, int recIteration = 1);
        Task<List<T>> GetAllWithChildren(System.Linq.Expressions.Expression<Func<T, bool>> filter, int recIteration = 1);
        Task DeleteWithChildren(T entity, int recIteration = 1);
        Task DeleteAllWithChildren(IEnumerable<T> entities, int recIteration = 1);
    }
}
