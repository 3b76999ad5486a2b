/*
 * SQLite table of values for a Reference, linked by ReferenceTypeID and, like Reference, stored
 * per department.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class ReferenceValues
    {
        /// <summary>
        /// Key is ID and DepartmentID joined by an underscore; the setter discards its value, so
        /// two rows with the same ID but different departments get distinct keys.
        /// </summary>
        [PrimaryKey, NotNull]
        public string Identity { get => $"{ID}_{DepartmentID}"; set { } }
        public Guid ID { get; set; }
        public Guid DepartmentID { get; set; }

        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(Reference)), NotNull]
        public Guid ReferenceTypeID { get; set; }

        public String ReferenceValue { get; set; }
        public bool? IsActive { get; set; }
        public String Description { get; set; }
        public String Note { get; set; }
        public DateTime? ParentDeleteDate { get; set; }
        public bool restricted { get; set; }
    }
}
