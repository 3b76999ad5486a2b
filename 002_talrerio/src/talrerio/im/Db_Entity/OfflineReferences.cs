/*
 * Holds one reference name and value entered for an offline transaction detail, with an
 * auto-incremented id; each row belongs to one TransactionDetail through transaction_detail_id.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    public class OfflineReferences
    {
        [PrimaryKey]
        [NotNull]
        [AutoIncrement]
        public int ref_id { get; set; }

        [MaxLength(256)]
        [NotNull]
        public string name { get; set; }

        [MaxLength(45)]
        [NotNull]
        public string value { get; set; }

        [NotNull]
        [ForeignKey(typeof(TransactionDetail))]
        public int transaction_detail_id { get; set; }
    }
}
