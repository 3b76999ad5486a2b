/*
 * Join row that places one ComponentItem into one Kit; both foreign keys are required. It carries
 * an optional line number, required flag and quantity, plus two nullable delete timestamps.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class KitComponent
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        [ForeignKey(typeof(Kit)), NotNull]
        public Guid KitID { get; set; }

        [ForeignKey(typeof(ComponentItem)), NotNull]
        public Guid ItemID { get; set; }

        public double? LineNum { get; set; }
        public bool? Required { get; set; }
        public double? Quantity { get; set; }
        public DateTime? DeleteDate { get; set; }
        public DateTime? ParentDeleteDate { get; set; }
    }
}
