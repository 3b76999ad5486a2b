/*
 * Wraps the shared SQLiteAsyncConnection in generic CRUD and relationship-aware operations for one
 * entity type. Every operation except AsQueryable takes a static AsyncLock and runs one sqlite-net
 * or SQLiteNetExtensions call. On a Busy or Constraint SQLiteException it calls itself again with
 * recIteration raised by one, until RECURSION_ITERATION is passed. Other exceptions are caught
 * and, like a missing connection or exhausted retries, turn into null, 0 or a silent return, so
 * callers learn of failure only from those values.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Extensions;
using SQLiteNetExtensionsAsync.Extensions;
using System.Linq;
using System.Linq.Expressions;
using talrerio.im.Db_Entity;
using QuasaLio.Database;

namespace QuasaLio.DAL
{
    /// <summary>
    /// T must be a class with a parameterless constructor, which sqlite-net needs in order to
    /// materialize rows.
    /// </summary>
    public class Repository<T>:IRepository<T> where T:class, new()
    {
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so all
        /// Repository&lt;Company&gt; instances, including those behind CompanyRepository, share one
        /// lock, while different entity types lock independently and can reach the database at the
        /// same time.
        /// </summary>
        private static readonly AsyncLock AsyncLock = new AsyncLock();

        protected SQLite.SQLiteAsyncConnection db;
        public Repository()
        {
            // The connection is captured once from the TalreRioDatabase singleton; if it is null
            // at that moment, the null checks below short-circuit for the life of this instance.
            db = TalreRioDatabase.Instance.database;
        }

        /// <summary>
        /// The first call starts at 1 and a retry happens only while the count is at most 3, so a
        /// persistently busy database is tried four times (calls 1, 2, 3 and 4) before the fallback
        /// value is returned.
        /// </summary>
        public const int RECURSION_ITERATION = 3; // число попыток входа в рекурсивный метод
        /// <summary>
        /// Builds a query without taking the lock and returns null when there is no connection;
        /// whoever runs the query later does so outside AsyncLock.
        /// </summary>
        public AsyncTableQuery<T> AsQueryable()
        {
            if (db != null)
                return db.Table<T>();
            else return null;
        }

        

        /// <summary>
        /// Reads every row of the table. An int argument converts to int by identity, so a call
        /// such as Get(5) binds here rather than to the primary-key overload, and an int key must
        /// be passed as object.
        /// </summary>
        public async Task<List<T>> Get(
            int recIteration=1)
        {
            try
            {
                // The lock covers only the database call; the catch blocks sit outside the using,
                // so the slot is released before a retry asks for it again, which matters because
                // AsyncLock is not reentrant.
                using (await AsyncLock.LockAsync())
                {
                    if (db != null)
                        return await db?.Table<T>().ToListAsync();
                    else return null;
                }
            }
            catch (SQLiteException ex)
            {
                // 5 - database is locked
                // 19 - constraint failed
                if (ex.Result == SQLite3.Result.Busy || ex.Result == SQLite3.Result.Constraint)
                {
                    // Only database-locked and constraint errors are retried; any other SQLite
                    // result falls through to the null return.
                    if (recIteration <= RECURSION_ITERATION)
                        return await Get(recIteration + 1);
                }
            }
            catch
            {

            }
            // Reached after retries run out or after a non-SQLite exception, so null means no
            // connection or a failed read, not an empty table, which comes back as an empty list.
            return null;
        }

        /// <summary>
        /// TValue cannot be inferred when orderBy is omitted, so such calls must name it
        /// explicitly, and a lone predicate binds to the single-result overload instead; the filter
        /// is applied before an ascending sort.
        /// </summary>
        public async Task<List<T>> Get<TValue>(
           Expression<Func<T, bool>> predicate = null,
           Expression<Func<T, TValue>> orderBy = null,
           int recIteration=1)
        {
            AsyncTableQuery<T> table;
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    // A null db raises an exception here, which the catch-all turns into a null
                    // result.
                    table = db.Table<T>();
                    if (predicate != null)
                        table = table.Where(predicate);
                    if (orderBy != null)
                        table = table.OrderBy(orderBy);
                    return await table.ToListAsync();
                }
            }
            catch (SQLiteException ex)
            {
                // 5 - database is locked
                // 19 - constraint failed
                if (ex.Result == SQLite3.Result.Busy || ex.Result == SQLite3.Result.Constraint)
                {
                    // The retry passes the same filter and ordering, so the query is rebuilt from
                    // scratch under a fresh lock.
                    if (recIteration <= RECURSION_ITERATION)
                        return await Get(predicate, orderBy, recIteration + 1);
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Looks up one row by primary key; sqlite-net returns null when no row has that key, so
        /// null covers both not-found and failure.
        /// </summary>
        public async Task<T> Get(
            object pk, 
            int recIteration=1)
        {
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    if (db != null)
                        return await db.FindAsync<T>(pk);
                    else return null;
                }
            }
            catch (SQLiteException ex)
            {
                // 5 - database is locked
                // 19 - constraint failed
                if (ex.Result == SQLite3.Result.Busy || ex.Result == SQLite3.Result.Constraint)
                {
                    if (recIteration <= RECURSION_ITERATION)
                        return await Get(pk, recIteration + 1);
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Returns the first row matching the predicate, or null if none matches; CompanyRepository
        /// uses this to choose between update and insert.
        /// </summary>
        public async Task<T> Get(
            Expression<Func<T,bool>> predicate,
            int recIteration=1)
        {
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    if (db != null)
                        return await db.FindAsync<T>(predicate);
                    else return null;
                }
            }
            catch (SQLiteException ex)
            {
                // 5 - database is locked
                // 19 - constraint failed
                if (ex.Result == SQLite3.Result.Busy || ex.Result == SQLite3.Result.Constraint)
                {
                    if (recIteration <= RECURSION_ITERATION)
                        return await Get(predicate, recIteration + 1);
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Returns the row count reported by sqlite-net; 0 stands for no connection, exhausted
        /// retries or a swallowed exception.
        /// </summary>
        public async Task<int> Insert(
            T entity, 
            int recIteration=1)
        {
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    if (db != null)
                        return await db.InsertAsync(entity);
                    else return 0;
                }
            }
            catch (SQLiteException ex)
            {
                // 5 - database is locked
                // 19 - constraint failed
                if (ex.Result == SQLite3.Result.Busy || ex.Result == SQLite3.Result.Constraint)
                {
                    // A Constraint failure retries the identical entity, so a duplicate key fails
                    // on each of the four attempts and the call ends in 0.
                    if (recIteration <= RECURSION_ITERATION)
                        return await Insert(entity, recIteration + 1);
                }
            }
            catch
            {

            }
            return 0;
        }

        /// <summary>
        /// Matches the row by the entity's primary key; a count of 0 also results when no row has
        /// that key.
        /// </summary>
        public async Task<int> Update(
            T entity, 
            int recIteration=1)
        {
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    if (db != null)
                        return await db.UpdateAsync(entity);
                    else return 0;
                }
            }
            catch (SQLiteException ex)
            {
                // 5 - database is locked
                // 19 - constraint failed
                if (ex.Result == SQLite3.Result.Busy || ex.Result == SQLite3.Result.Constraint)
                {
                    if (recIteration <= RECURSION_ITERATION)
                        return await Update(entity, recIteration + 1);
                }
            }
            catch
            {

            }
            return 0;
        }

        /// <summary>
        /// Deletes by the entity's primary key and returns the number of rows removed, or 0 on
        /// every failure path.
        /// </summary>
        public async Task<int> Delete(
            T entity, 
            int recIteration=1)
        {
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    if (db != null)
                        return await db.DeleteAsync(entity);
                    else return 0;
                }
            }
            catch (SQLiteException ex)
            {
                // 5 - database is locked
                // 19 - constraint failed
                if (ex.Result == SQLite3.Result.Busy || ex.Result == SQLite3.Result.Constraint)
                {
                    if (recIteration <= RECURSION_ITERATION)
                        return await Delete(entity, recIteration + 1);
                }
            }
            catch
            {

            }
            return 0;
        }

        /// <summary>
        /// Clears the whole table in one statement; failures after the last retry are swallowed, so
        /// the caller cannot tell whether rows remain.
        /// </summary>
        public async Task DeleteAllFromTable(int recIteration = 1)
        {
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    // The table name comes from the mapping, so a [Table] attribute is honoured.
                    if (db != null)
                        await db.ExecuteScalarAsync<T>($"DELETE FROM {(await db.GetMappingAsync<T>()).TableName}");
                }
            }
            catch (SQLiteException ex)
            {
                // 5 - database is locked
                // 19 - constraint failed
                if (ex.Result == SQLite3.Result.Busy || ex.Result == SQLite3.Result.Constraint)
                {
                    if (recIteration <= RECURSION_ITERATION)
                        await DeleteAllFromTable(recIteration + 1);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// The extension call runs inside RunInTransactionAsync, so the parent and its related rows
        /// are committed together or rolled back together if any insert throws; true makes the
        /// insert follow relationships recursively.
        /// </summary>
        public async Task InsertWithChildren(T entity, int recIteration=1)
        {
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    if (db != null)
                        await db.RunInTransactionAsync(
                            conn =>
                            {
                                // The transaction callback receives a synchronous connection, so
                                // the plain InsertWithChildren extension is used here.
                                conn.InsertWithChildren(entity, true);
                            });
                }
            }
            catch (SQLiteException ex)
            {
                // 5 - database is locked
                // 19 - constraint failed
                if (ex.Result == SQLite3.Result.Busy || ex.Result == SQLite3.Result.Constraint)
                {
                    if (recIteration <= RECURSION_ITERATION)
                        await InsertWithChildren(entity, recIteration + 1);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Loads one entity by key and, with true, fills its relationship properties recursively;
        /// any failure ends in null.
        /// </summary>
        public async Task<T> GetWithChildren(object pk, int recIteration = 1)
        {
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    if (db != null)
                        return await db.GetWithChildrenAsync<T>(pk, true);
                    else return null;
                }
            }
            catch (SQLiteException ex)
            {
                // 5 - database is locked
                // 19 - constraint failed
                if (ex.Result == SQLite3.Result.Busy || ex.Result == SQLite3.Result.Constraint)
                {
                    if (recIteration <= RECURSION_ITERATION)
                        return await GetWithChildren(pk, recIteration + 1);
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Updates the entity and its relationship links through SQLiteNetExtensionsAsync without
        /// an explicit transaction, unlike the two insert counterparts.
        /// </summary>
        public async Task UpdateWithChildren(T entity, int recIteration = 1)
        {
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    if (db != null)
                        await db.UpdateWithChildrenAsync(entity);
                }
            }
            catch (SQLiteException ex)
            {
                // 5 - database is locked
                // 19 - constraint failed
                if (ex.Result == SQLite3.Result.Busy || ex.Result == SQLite3.Result.Constraint)
                {
                    if (recIteration <= RECURSION_ITERATION)
                        await UpdateWithChildren(entity, recIteration + 1);
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// A null filter loads every row; true makes the child loading recursive for each result.
        /// </summary>
        public async Task<List<T>> GetAllWithChildren(
            Expression<Func<T, bool>> filter = null,
            int recIteration = 1)
        {
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    if (db != null)
                        return await db.GetAllWithChildrenAsync<T>(filter, true);
                    else return null;
                }
            }
            catch (SQLiteException ex)
            {
                // 5 - database is locked
                // 19 - constraint failed
                if (ex.Result == SQLite3.Result.Busy || ex.Result == SQLite3.Result.Constraint)
                {
                    if (recIteration <= RECURSION_ITERATION)
                        return await GetAllWithChildren(filter, recIteration + 1);
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// The true argument requests the recursive delete overload of the extension library.
        /// </summary>
        public async Task DeleteWithChildren(T entity, int recIteration = 1)
        {
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    if (db != null)
                        await db.DeleteAsync(entity, true);
                }
            }
            catch (SQLiteException ex)
            {
                // 5 - database is locked
                // 19 - constraint failed
                if (ex.Result == SQLite3.Result.Busy || ex.Result == SQLite3.Result.Constraint)
                {
                    if (recIteration <= RECURSION_ITERATION)
                        await DeleteWithChildren(entity, recIteration + 1);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Deletes the given entities in one call, with true requesting recursive deletion;
        /// entities is passed again on each retry, so a lazily built sequence is re-evaluated.
        /// </summary>
        public async Task DeleteAllWithChildren(IEnumerable<T> entities, int recIteration = 1)
        {
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    if (db != null)
                        await db.DeleteAllAsync(entities, true);
                }
            }
            catch (SQLiteException ex)
            {
                // 5 - database is locked
                // 19 - constraint failed
                if (ex.Result == SQLite3.Result.Busy || ex.Result == SQLite3.Result.Constraint)
                {
                    if (recIteration <= RECURSION_ITERATION)
                        await DeleteAllWithChildren(entities, recIteration + 1);
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// InsertAllAsync with true wraps all rows in one transaction, so a failing row rolls back
        /// the batch and a Busy or Constraint retry reinserts the whole list.
        /// </summary>
        public async Task InsertAll(IEnumerable<T> entities, int recIteration = 1)
        {
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    if (db != null)
                        await db.InsertAllAsync(entities, true);
                }
            }
            catch (SQLiteException ex)
            {
                // 5 - database is locked
                // 19 - constraint failed
                if (ex.Result == SQLite3.Result.Busy || ex.Result == SQLite3.Result.Constraint)
                {
                    if (recIteration <= RECURSION_ITERATION)
                        await InsertAll(entities, recIteration + 1);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Inserts every entity and its related rows recursively in one transaction, so a retry
        /// starts from a rolled-back batch rather than a partial one.
        /// </summary>
        public async Task InsertAllWithChildren(
            IEnumerable<T> entities, 
            int recIteration =1)
        {
            try
            {
                using (await AsyncLock.LockAsync())
                {
                    if (db != null)
                        await db.RunInTransactionAsync(
                            conn =>
                            {
                                conn.InsertAllWithChildren(entities, true);
                            });
                }
            }
            catch (SQLiteException ex)
            {
                // 5 - database is locked
                // 19 - constraint failed
                if (ex.Result == SQLite3.Result.Busy || ex.Result == SQLite3.Result.Constraint)
                {
                    if (recIteration <= RECURSION_ITERATION)
                        await InsertAllWithChildren(entities, recIteration + 1);
                }
            }
            catch
            {

            }
        }
    }
}
