/*
 * Table row for a company, keyed by a Guid primary key. ComponentItem, ItemAlias, Kit,
 * RestockRequisition, Supplier, Udf and Users point to this row through ForeignKey attributes.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class Company
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }
        public string Hierarchy { get; set; }
        public string Name { get; set; }
        public string Abbreviation { get; set; }
        public string Division { get; set; }
        public string Logo { get; set; }
        public Guid? BrandingID { get; set; }
        /// <summary>
        /// Deletion is held as this non-null flag, with DeleteDate below as an optional timestamp
        /// beside it.
        /// </summary>
        public bool IsDeleted { get; set; }
        public DateTime? DeleteDate { get; set; }
        public string Mnemonic { get; set; }
        public bool IsAccessible { get; set; }
    }
}
