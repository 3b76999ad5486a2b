/*
 * Holds one line of a requisition: the buyer's item id and description, unit, line number and
 * three open quantities, keyed by an auto-incremented line id and tied to its requisition by
 * req_num.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    public class RequisitionLine
    {
        [PrimaryKey]
        [AutoIncrement]
        public int line_id { get; set; }

        [MaxLength(256)]
        public string buyer_item_id { get; set; }

        [MaxLength(256)]
        public string buyer_item_desc { get; set; }

        [MaxLength(45)]
        public string uom { get; set; }

        public int open_qty { get; set; }
        public int open_receive_qty { get; set; }
        public int open_trans_qty { get; set; }
        public int line_num { get; set; }

        [ForeignKey(typeof(Requisition))]
        public string req_num { get; set; }
    }
}
