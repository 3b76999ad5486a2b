// Stand-in for the SQLiteNetExtensions package (not served by NuGet): the engine behind the *WithChildren calls, by reflection over sqlite-net.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    internal enum RelKind { OneToMany, OneToOne, ManyToOne }

    internal sealed class Relationship
    {
        public PropertyInfo Property;
        public RelKind Kind;
        public CascadeOperation Cascade;
        public Type Other;            // related entity type (the element type for a list)
        public PropertyInfo KeyHere;  // on the declaring type: holds Other's primary key
        public PropertyInfo KeyThere; // on Other: holds the declaring type's primary key

        // Like the package: related objects are only cascaded into when `recursive` is asked and the attribute allows it.
        public bool Follows(bool recursive, CascadeOperation op) => recursive && (Cascade & op) == op;
    }

    internal sealed class RefEq : IEqualityComparer<object>
    {
        public static readonly RefEq Instance = new RefEq();
        public new bool Equals(object a, object b) => ReferenceEquals(a, b);
        public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
    }

    internal static class Relations
    {
        static readonly ConcurrentDictionary<Type, Relationship[]> cache = new ConcurrentDictionary<Type, Relationship[]>();

        internal static Relationship[] Of(Type type) => cache.GetOrAdd(type, Discover);

        static Relationship[] Discover(Type type)
        {
            var found = new List<Relationship>();
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var a = p.GetCustomAttribute<RelationshipAttribute>(true);
                if (a == null || !p.CanRead || !p.CanWrite) continue;
                var r = new Relationship
                {
                    Property = p,
                    Cascade = a.CascadeOperations,
                    Kind = a is OneToManyAttribute ? RelKind.OneToMany : a is ManyToOneAttribute ? RelKind.ManyToOne : RelKind.OneToOne
                };
                r.Other = r.Kind == RelKind.OneToMany ? ElementType(p.PropertyType) : p.PropertyType;
                if (r.Other == null) continue;
                if (r.Kind != RelKind.OneToMany) r.KeyHere = KeyTo(type, r.Other, p.Name);
                if (r.Kind == RelKind.OneToMany || (r.Kind == RelKind.OneToOne && r.KeyHere == null)) r.KeyThere = KeyTo(r.Other, type, p.Name);
                // A relationship with no foreign key to follow is left untouched (the package would throw instead).
                if (r.KeyHere != null || r.KeyThere != null) found.Add(r);
            }
            return found.ToArray();
        }

        // The [ForeignKey(typeof(target))] property of holder; with several, the one named <relationship>Id, <target PK> or <target>Id.
        static PropertyInfo KeyTo(Type holder, Type target, string relationship)
        {
            var keys = holder.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType == target).ToList();
            if (keys.Count <= 1) return keys.FirstOrDefault();
            var pk = target.GetProperties().FirstOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute), true))?.Name;
            foreach (var name in new[] { relationship + "Id", pk, target.Name + "Id" })
            {
                var k = keys.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
                if (k != null) return k;
            }
            return keys[0];
        }

        // The relationships of 002 are all List<T> properties.
        static Type ElementType(Type t) =>
            t.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];

        static object MakeCollection(Type propertyType, List<object> items)
        {
            var list = (IList)Activator.CreateInstance(propertyType);
            foreach (var i in items) list.Add(i);
            return list;
        }

        static IEnumerable<object> Items(Relationship r, object value) =>
            value == null ? Enumerable.Empty<object>()
            : r.Kind == RelKind.OneToMany ? ((IEnumerable)value).Cast<object>().Where(o => o != null)
            : new[] { value };

        internal static object Key(SQLiteConnection c, object e) => c.GetMapping(e.GetType()).PK?.GetValue(e);

        static object As(object v, Type t)
        {
            var u = Nullable.GetUnderlyingType(t) ?? t;
            if (v == null) return u == t && t.IsValueType ? Activator.CreateInstance(t) : null;
            if (u.IsInstanceOfType(v)) return v;
            if (u == typeof(Guid)) return Guid.Parse(Convert.ToString(v, CultureInfo.InvariantCulture));
            if (u == typeof(string)) return Convert.ToString(v, CultureInfo.InvariantCulture);
            return Convert.ChangeType(v, u, CultureInfo.InvariantCulture);
        }

        static List<object> Rows(SQLiteConnection c, Type type, PropertyInfo key, object value)
        {
            if (value == null) return new List<object>();
            var m = c.GetMapping(type);
            return c.Query(m, $"select * from \"{m.TableName}\" where \"{m.FindColumnWithPropertyName(key.Name).Name}\" = ?", value);
        }

        static object Referenced(SQLiteConnection c, Relationship r, object e)
        {
            var k = r.KeyHere.GetValue(e);
            return k == null ? null : c.Find(k, c.GetMapping(r.Other));
        }

        // Identity map of one read: the same row gives the same instance, so cyclic data cannot recurse forever.
        internal static Dictionary<(Type, object), object> NewSeen() => new Dictionary<(Type, object), object>();

        static object Track(SQLiteConnection c, object o, Dictionary<(Type, object), object> seen, out bool isNew)
        {
            isNew = true;
            var k = Key(c, o);
            if (k == null) return o;
            if (seen.TryGetValue((o.GetType(), k), out var known)) { isNew = false; return known; }
            seen[(o.GetType(), k)] = o;
            return o;
        }

        internal static void Load(SQLiteConnection c, object e, bool recursive, Dictionary<(Type, object), object> seen, string only = null)
        {
            var id = Key(c, e);
            if (id != null && !seen.ContainsKey((e.GetType(), id))) seen[(e.GetType(), id)] = e;
            foreach (var r in Of(e.GetType()))
            {
                if (only != null && r.Property.Name != only) continue;
                var found = new List<object>();
                if (r.KeyHere != null) { var o = Referenced(c, r, e); if (o != null) found.Add(o); }
                else found = Rows(c, r.Other, r.KeyThere, id);
                var fresh = new List<object>();
                for (int i = 0; i < found.Count; i++)
                {
                    found[i] = Track(c, found[i], seen, out var isNew);
                    if (isNew) fresh.Add(found[i]);
                }
                r.Property.SetValue(e, r.Kind == RelKind.OneToMany ? MakeCollection(r.Property.PropertyType, found) : found.FirstOrDefault());
                if (r.Follows(recursive, CascadeOperation.CascadeRead))
                    foreach (var o in fresh) Load(c, o, true, seen);
            }
        }

        internal static HashSet<object> NewDone() => new HashSet<object>(RefEq.Instance);

        internal static void Insert(SQLiteConnection c, object e, bool recursive, HashSet<object> done)
        {
            if (!done.Add(e)) return;
            var rels = Of(e.GetType());
            foreach (var r in rels.Where(x => x.KeyHere != null))
            {
                var o = r.Property.GetValue(e);
                if (o == null) continue;
                if (r.Follows(recursive, CascadeOperation.CascadeInsert)) Insert(c, o, true, done);
                r.KeyHere.SetValue(e, As(Key(c, o), r.KeyHere.PropertyType));
            }
            c.Insert(e); // an AutoIncrement key is filled in here, before the children take it
            var key = Key(c, e);
            foreach (var r in rels.Where(x => x.KeyThere != null))
                foreach (var child in Items(r, r.Property.GetValue(e)).ToList())
                {
                    r.KeyThere.SetValue(child, As(key, r.KeyThere.PropertyType));
                    if (r.Follows(recursive, CascadeOperation.CascadeInsert)) Insert(c, child, true, done);
                    else WriteKey(c, child, r.KeyThere);
                }
        }

        // Writes only the foreign key column of an existing row.
        static void WriteKey(SQLiteConnection c, object row, PropertyInfo key)
        {
            var m = c.GetMapping(row.GetType());
            if (m.PK == null) return;
            c.Execute($"update \"{m.TableName}\" set \"{m.FindColumnWithPropertyName(key.Name).Name}\" = ? where \"{m.PK.Name}\" = ?",
                key.GetValue(row), m.PK.GetValue(row));
        }

        // The row itself, the keys of its relationships, and the rows of its loaded children (inserted when missing and the relationship cascades inserts).
        internal static void Update(SQLiteConnection c, object e)
        {
            var rels = Of(e.GetType());
            foreach (var r in rels.Where(x => x.KeyHere != null))
            {
                var o = r.Property.GetValue(e);
                if (o != null) r.KeyHere.SetValue(e, As(Key(c, o), r.KeyHere.PropertyType));
            }
            c.Update(e);
            var key = Key(c, e);
            foreach (var r in rels.Where(x => x.KeyThere != null))
                foreach (var child in Items(r, r.Property.GetValue(e)).ToList())
                {
                    r.KeyThere.SetValue(child, As(key, r.KeyThere.PropertyType));
                    // Unlike the package's UpdateWithChildren, which writes only the relationship
                    // keys and leaves related objects as they are, this stub updates each loaded
                    // child's whole row. It also inserts a child whose update matched no row when
                    // the relationship cascades inserts.
                    if (c.Update(child) == 0 && (r.Cascade & CascadeOperation.CascadeInsert) != 0) c.Insert(child);
                }
        }

        internal static HashSet<(Type, object)> NewDeleted() => new HashSet<(Type, object)>();

        // Children first (loaded ones and those found by foreign key), then the row.
        internal static void Delete(SQLiteConnection c, object e, bool recursive, HashSet<(Type, object)> done)
        {
            var key = Key(c, e);
            if (key != null && !done.Add((e.GetType(), key))) return;
            if (recursive)
                foreach (var r in Of(e.GetType()).Where(x => (x.Cascade & CascadeOperation.CascadeDelete) != 0))
                {
                    var related = Items(r, r.Property.GetValue(e)).ToList();
                    if (r.KeyThere != null) related.AddRange(Rows(c, r.Other, r.KeyThere, key));
                    else if (related.Count == 0) { var o = Referenced(c, r, e); if (o != null) related.Add(o); }
                    foreach (var o in related) Delete(c, o, true, done);
                }
            c.Delete(e);
        }

        internal static string PropertyName(System.Linq.Expressions.LambdaExpression selector)
        {
            var body = selector.Body is System.Linq.Expressions.UnaryExpression u ? u.Operand : selector.Body;
            return (body as System.Linq.Expressions.MemberExpression)?.Member.Name
                ?? throw new ArgumentException("Expected a property access such as x => x.Children.", nameof(selector));
        }

        // Runs work on the pool, holding the async connection's lock, optionally in one transaction.
        internal static Task<T> OnConnection<T>(SQLiteAsyncConnection conn, Func<SQLiteConnection, T> work, bool transaction)
            => Task.Factory.StartNew(() =>
            {
                var c = conn.GetConnection();
                using (c.Lock())
                {
                    if (!transaction) return work(c);
                    T result = default;
                    c.RunInTransaction(() => result = work(c));
                    return result;
                }
            }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
    }

    /// <summary>Synchronous calls, for use inside RunInTransactionAsync.</summary>
    public static class WriteOperations
    {
        public static void InsertWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
            => Relations.Insert(conn, element, recursive, Relations.NewDone());

        public static void InsertAllWithChildren(this SQLiteConnection conn, IEnumerable elements, bool recursive = false)
        {
            var done = Relations.NewDone();
            conn.RunInTransaction(() => { foreach (var e in elements) if (e != null) Relations.Insert(conn, e, recursive, done); });
        }
    }
}
