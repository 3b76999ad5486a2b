// Stand-in for the SQLiteNetExtensions package (not served by NuGet): the relationship attributes.
using System;
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>What a relationship passes on to the related objects when `recursive` is true.</summary>
    [Flags]
    public enum CascadeOperation
    {
        CascadeRead = 1,
        CascadeInsert = 2,
        CascadeDelete = 4,
        All = CascadeRead | CascadeInsert | CascadeDelete
    }

    /// <summary>Marks a column that holds the primary key of a row of <see cref="ForeignType"/>. Indexed, as in the package.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : IndexedAttribute
    {
        public ForeignKeyAttribute(Type foreignType) { ForeignType = foreignType; }
        public Type ForeignType { get; }
    }

    /// <summary>Base of the relationship attributes. Derives from Ignore so sqlite-net does not map the property as a column.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class RelationshipAttribute : IgnoreAttribute
    {
        public CascadeOperation CascadeOperations { get; set; }
    }

    /// <summary>A List/array of children whose [ForeignKey(typeof(ThisType))] column holds this row's primary key.</summary>
    public class OneToManyAttribute : RelationshipAttribute { }

    /// <summary>One related object: through a foreign key on this type, or else through one on the other type.</summary>
    public class OneToOneAttribute : RelationshipAttribute { }

    /// <summary>One related object through a foreign key on this type.</summary>
    public class ManyToOneAttribute : RelationshipAttribute { }
}
