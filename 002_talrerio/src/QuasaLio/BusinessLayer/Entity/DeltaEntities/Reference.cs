/*
 * SQLite table of references, each tied to a company and stored once per department under a
 * composite text key.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class Reference
    {
        /// <summary>
        /// Key built from ID and DepartmentID joined by an underscore, so one reference can be
        /// stored for several departments; the setter ignores its value, so the key always follows
        /// those two Guids.
        /// </summary>
        [PrimaryKey, NotNull]
        public string Identity { get => $"{ID}_{DepartmentID}"; set { } }

        public Guid ID { get; set; }
        public Guid DepartmentID { get; set; }

        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(Company)), NotNull]
        public Guid CompanyID { get; set; }

        public String Name { get; set; }
        public String Description { get; set; }
        public String Code { get; set; }
        public bool? IsFreeForm { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? DeleteDate { get; set; }
        public bool? IsRequired { get; set; }
        public DateTime? ParentDeleteDate { get; set; }
        public bool Restricted { get; set; }
    }
}
