/*
 * SQLite table of bin records under one Inventory row, linked by InventoryID, each with its own
 * quantity, physical maximum, numbering and count date. BinID carries no foreign-key attribute, so
 * the relationship helpers treat it as a plain value.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class InventoryBin
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        public Guid BinID { get; set; }

        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(Inventory)), NotNull]
        public Guid InventoryID { get; set; }

        public double? PhysicalMax { get; set; }
        public double? Quantity { get; set; }
        public double? BinNumber { get; set; }
        public double? BinSequence { get; set; }
        public String Description { get; set; }
        public DateTime? LastCycleCountDate { get; set; }
        public DateTime? DeleteDate { get; set; }
        public DateTime? ParentDeleteDate { get; set; }
    }
}
