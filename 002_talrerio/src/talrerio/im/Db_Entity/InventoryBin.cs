/*
 * Stores one bin position and its quantity on hand for an inventory record, linked to it through
 * the composite item-and-location key.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    [Table("Db_InventoryBin")]
    public class InventoryBin
    {
        [AutoIncrement, PrimaryKey]
        public int bin_id { get; set; }

        [NotNull]
        [MaxLength(45)]
        public string map { get; set; }

        [NotNull]
        public int qoh { get; set; }

        [ForeignKey(typeof(Inventory))]
        public string item_n_loc { get; set; }
    }
}
