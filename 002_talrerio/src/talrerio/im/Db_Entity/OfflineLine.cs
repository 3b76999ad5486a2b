/*
 * Stores one line under an offline transaction detail, linked by transaction_detail_id. Each line
 * holds a quantity and open quantity, a line number, and the buyer and supplier item ids. Currency
 * and unit price are kept as text.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
namespace talrerio.im.Db_Entity
{
    public class OfflineLine
    {
        [PrimaryKey, AutoIncrement, NotNull]
        public int line_id { get; set; }

        [ForeignKey(typeof(TransactionDetail)), NotNull]
        public int transaction_detail_id { get; set; }

        public int qty { get; set; }

        public int openQty { get; set; }

        public string id { get; set; }

        public int line_num { get; set; }

        public string lineID { get; set; }

        [MaxLength(256)]
        public string buyer_item_id { get; set; }

        [MaxLength(256)]
        public string supplier_item_id { get; set; }

        [MaxLength(45)]
        public string currency { get; set; }

        [MaxLength(45)]
        public string unit_price { get; set; }
    }
}
