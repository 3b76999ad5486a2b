// Stand-in for the SQLiteNetExtensions.Async package (not served by NuGet): the *WithChildren calls on SQLiteAsyncConnection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace SQLiteNetExtensionsAsync.Extensions
{
    public static class AsyncReadOperations
    {
        /// <summary>The row with this primary key (throws when there is none, like Get) with its relationships filled.</summary>
        public static Task<T> GetWithChildrenAsync<T>(this SQLiteAsyncConnection conn, object pk, bool recursive = false) where T : new()
            => Relations.OnConnection(conn, c =>
            {
                var e = c.Get<T>(pk);
                Relations.Load(c, e, recursive, Relations.NewSeen());
                return e;
            }, false);

        public static Task<List<T>> GetAllWithChildrenAsync<T>(this SQLiteAsyncConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
            => Relations.OnConnection(conn, c =>
            {
                var list = (filter == null ? c.Table<T>() : c.Table<T>().Where(filter)).ToList();
                var seen = Relations.NewSeen();
                foreach (var e in list) Relations.Load(c, e, recursive, seen);
                return list;
            }, false);

        /// <summary>Fills one relationship property of element.</summary>
        public static Task GetChildAsync<T>(this SQLiteAsyncConnection conn, T element, Expression<Func<T, object>> relationshipProperty, bool recursive = false)
        {
            var name = Relations.PropertyName(relationshipProperty);
            return Relations.OnConnection(conn, c => { Relations.Load(c, element, recursive, Relations.NewSeen(), name); return 0; }, false);
        }
    }

    public static class AsyncWriteOperations
    {
        public static Task InsertWithChildrenAsync(this SQLiteAsyncConnection conn, object element, bool recursive = false)
            => Relations.OnConnection(conn, c => { Relations.Insert(c, element, recursive, Relations.NewDone()); return 0; }, true);

        public static Task UpdateWithChildrenAsync(this SQLiteAsyncConnection conn, object element)
            => Relations.OnConnection(conn, c => { Relations.Update(c, element); return 0; }, true);

        public static Task DeleteAsync(this SQLiteAsyncConnection conn, object element, bool recursive)
            => Relations.OnConnection(conn, c => { Relations.Delete(c, element, recursive, Relations.NewDeleted()); return 0; }, true);

        public static Task DeleteAllAsync(this SQLiteAsyncConnection conn, IEnumerable objects, bool recursive)
            => Relations.OnConnection(conn, c =>
            {
                var done = Relations.NewDeleted();
                foreach (var e in objects) if (e != null) Relations.Delete(c, e, recursive, done);
                return 0;
            }, true);
    }
}
