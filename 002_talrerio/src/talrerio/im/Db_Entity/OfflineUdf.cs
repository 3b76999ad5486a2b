/*
 * Stores one user-defined field value captured for an offline transaction detail, together with
 * its required flag, type, selection state and stored index values, keyed by an auto-incremented
 * id and linked to its detail row.
 */
using System;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    public class OfflineUdf
    {
        [PrimaryKey]
        [NotNull]
        [AutoIncrement]
        public int udf_id { get; set; }

        [NotNull]
        [MaxLength(256)]
        public string name { get; set; }

        [MaxLength(45)]
        public string value { get; set; }

        [MaxLength(45)]
        public bool Required { get; set; }

        [MaxLength(45)]
        public string Type { get; set; }

        [MaxLength(45)]
        public bool selected { get; set; }

        [MaxLength(45)]
        public string indexStoreValues { get; set; }

        [NotNull]
        [ForeignKey(typeof(TransactionDetail))]
        public int transaction_detail_id { get; set; }
    }
}
