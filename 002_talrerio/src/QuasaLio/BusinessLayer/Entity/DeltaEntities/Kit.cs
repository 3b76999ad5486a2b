/*
 * Kit header row with a number, descriptions, notes and image fields. Its base unit and owning
 * Company are both optional references. Unlike ComponentItem, it has no IsDeleted flag, only the
 * two nullable delete timestamps.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class Kit
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        [ForeignKey(typeof(CodeTypeSystem))]
        public Guid? BaseUOMID { get; set; }

        [ForeignKey(typeof(Company))]
        public Guid? CompanyID { get; set; }

        /// <summary>
        /// RestrictedIssue and Returnable are plain bools here, not the nullable flags of the same
        /// names on ComponentItem, so an unset value is false.
        /// </summary>
        public bool RestrictedIssue { get; set; }
        public string KitNumber { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public bool Returnable { get; set; }
        public string ImagePath { get; set; }
        public bool IsImageStored { get; set; }
        public string Notes { get; set; }
        public DateTime? DeleteDate { get; set; }
        public DateTime? ParentDeleteDate { get; set; }
    }
}
