/*
 * SQLite table recording the quantity of one kit at one location, keyed by its own Guid and linked
 * to Kit and Location. Quantity is nullable, so missing stock reads as null rather than zero.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;

namespace QuasaLio.BusinessLayer.Entity.DeltaEntities
{
    public class KitInventory
    {
        [PrimaryKey, NotNull]
        public Guid ID { get; set; }

        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(Kit)), NotNull]
        public Guid KitID { get; set; }

        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(Location)), NotNull]
        public Guid InventoryLocationID { get; set; }
        public double? Quantity { get; set; }
        public DateTime? DeleteDate { get; set; }
        public DateTime? ParentDeleteDate { get; set; }
    }
}
