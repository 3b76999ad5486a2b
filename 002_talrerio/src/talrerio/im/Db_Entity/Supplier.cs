/*
 * Maps Db_Supplier: one supplier offer for an item, with purchasing unit, preferred flag, minimum,
 * multiple, price and currency, plus the supplier's own name for the item.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    [Table("Db_Supplier")]
    public class Supplier
    {
        [PrimaryKey, AutoIncrement]
        public int supplier_id { get; set; }

        [NotNull]
        [MaxLength(45)]
        public string supplier_name { get; set; }

        [NotNull]
        [MaxLength(45)]
        public string purch_uom { get; set; }

        [NotNull]
        public bool pref_supplier { get; set; }

        /// <summary>
        /// Minimum, multiple and price are stored as text of up to 45 characters, so callers must
        /// convert them before any arithmetic.
        /// </summary>
        [NotNull]
        [MaxLength(45)]
        public string purch_min { get; set; }

        [NotNull]
        [MaxLength(45)]
        public string purch_mult { get; set; }

        [NotNull]
        [MaxLength(45)]
        public string price { get; set; }

        [NotNull]
        [MaxLength(45)]
        public string currency { get; set; }

        [NotNull]
        [ForeignKey(typeof(ComponentItem))]
        public string item_name { get; set; }

        [MaxLength(256)]
        public string supplier_item_name { get; set; }
    }
}
