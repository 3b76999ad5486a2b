/*
 * Row that attaches an alias value to a ComponentItem. It has required source-type and alias-type
 * codes from CodeTypeSystem and may optionally point to a customer Company.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class ItemAlias
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        [ForeignKey(typeof(ComponentItem)), NotNull]
        public Guid ItemID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem)), NotNull]
        public Guid AliasSourceTypeID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem)), NotNull]
        public Guid AliasTypeID { get; set; }

        [ForeignKey(typeof(Company))]
        public Guid? CustomerCompanyID { get; set; }

        /// <summary>
        /// IsActive is nullable, so a row may carry no active state at all, while IsDeleted is a
        /// plain bool that always has a value.
        /// </summary>
        public bool? IsActive { get; set; }
        public string Value { get; set; }
        public string Notes { get; set; }
        public DateTime? DeleteDate { get; set; }
        public bool IsDeleted { get; set; }
    }
}
