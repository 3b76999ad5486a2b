/*
 * Maps the Db_Inventory table: one stock record for an item at a location, keyed by a composite
 * string built from the item name and the location mnemonic. Its bins are loaded and saved with it
 * through the cascading one-to-many relationship.
 */
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    [Table("Db_Inventory")]
    public class Inventory
    {
        [PrimaryKey]
        [NotNull]
        [MaxLength(256)]
        public string item_n_loc
        {
            // The key is always recomputed from the two fields, so item "A" at location "L1"
            // yields "A_L1"; a null item_name gives "_L1".
            get { return item_name + "_" + loc_mnemonic; }
            // Any value assigned here is discarded, including one read back from a row, so change
            // item_name or loc_mnemonic to change the key.
            set { }
        }

        [NotNull]
        [ForeignKey(typeof(Location))]
        public string loc_mnemonic { get; set; }

        [NotNull]
        public bool auto_replenish { get; set; }

        [NotNull]
        public bool blocked { get; set; }

        [NotNull]
        [MaxLength(45)]
        public string uom_conv_factor { get; set; }

        [MaxLength(45)]
        public string issue_uom { get; set; }

        [NotNull]
        public int qoh { get; set; }

        [MaxLength(45)]
        public string repl_method { get; set; }

        [NotNull]
        public int crit { get; set; }

        [NotNull]
        public int max { get; set; }

        [NotNull]
        public int min { get; set; }

        [NotNull]
        public int roq { get; set; }

        [NotNull]
        public int p_restock_q { get; set; }

        [NotNull]
        public int pxfer_in_q { get; set; }

        [NotNull]
        public int p_issue_q { get; set; }

        [NotNull]
        public int pxfer_out_q { get; set; }

        [ForeignKey(typeof(ComponentItem))]
        public string item_name { get; set; }

        /// <summary>
        /// Bins are matched by InventoryBin.item_n_loc, which must hold this composite key.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<InventoryBin> InventoryBins { get; set; }
    }
}
