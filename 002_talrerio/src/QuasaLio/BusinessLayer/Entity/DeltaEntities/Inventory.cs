/*
 * SQLite table holding stock for one item at one location: each row links a ComponentItem and a
 * Location by foreign key and optionally three CodeTypeSystem values. Almost every figure is
 * nullable, so an unset value reads as null rather than zero, and any arithmetic has to treat null
 * explicitly. Deletion state is carried in three members: IsDeleted, DeleteDate and
 * ParentDeleteDate.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class Inventory
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        /// <summary>
        /// Together with InventoryLocationID this ties the row to one item at one location; nothing
        /// here makes that pair unique.
        /// </summary>
        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(ComponentItem)), NotNull]
        public Guid ItemID { get; set; }

        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(Location)), NotNull]
        public Guid InventoryLocationID { get; set; }

        /// <summary>
        /// These three CodeTypeSystem keys are nullable, so a row may lack a replenishment method,
        /// count interval or issue unit.
        /// </summary>
        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(CodeTypeSystem))]
        public Guid? ReplenishmentMethodID { get; set; }

        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(CodeTypeSystem))]
        public Guid? CycleCountIntervalID { get; set; }

        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(CodeTypeSystem))]
        public Guid? IssueUOMID { get; set; }

        /// <summary>
        /// Quantities are doubles here while ItemInventoryModel exposes the same figures as int, so
        /// any copy across needs a conversion and a rule for null.
        /// </summary>
        public double? Quantity { get; set; }
        public bool? EnableAutoReplenishment { get; set; }
        public double? Min { get; set; }
        public double? Max { get; set; }
        public double? ROQ { get; set; }
        public double? Critical { get; set; }
        public DateTime? LastCycleCountDate { get; set; }
        public bool? BlockedFromReordering { get; set; }
        public double? OpenRestockQuantity { get; set; }
        public double? OpenIssueQuantity { get; set; }
        public double? OpenTransferQuantityIn { get; set; }
        public double? OpenTransferQuantityOut { get; set; }
        public double? InTransitQuantityIn { get; set; }
        public double? InTransitQuantityOut { get; set; }
        public bool IsDeleted { get; set; }
        public double? IssueConversionFactor { get; set; }
        public DateTime? DeleteDate { get; set; }
        public double? CheckedOutQuantity { get; set; }
        public DateTime? LastIssueDate { get; set; }
        public String Status { get; set; }
        public DateTime? ParentDeleteDate { get; set; }
    }
}
