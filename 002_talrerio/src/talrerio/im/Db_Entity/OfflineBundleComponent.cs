/*
 * Stores a bundle component saved with an offline transaction detail, copying the item's id,
 * descriptions, issue unit and quantity so the row holds these values itself.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    public class OfflineBundleComponent
    {
        [PrimaryKey]
        [NotNull]
        [AutoIncrement]
        public int offline_bundle_id { get; set; }

        [NotNull]
        [ForeignKey(typeof(TransactionDetail))]
        public int transaction_detail_id { get; set; }

        public Guid ItemID { get; set; }

        public String _sdesc { get; set; }

        public String _ldesc { get; set; }
        public String _issue_uom { get; set; }

        [ForeignKey(typeof(ComponentItem))]
        public string item_name { get; set; }
        public int qty { get; set; }
    }
}
