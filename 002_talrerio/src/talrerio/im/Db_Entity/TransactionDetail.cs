/*
 * Stores one entry of an offline transaction: which item moved, at which location, to or from
 * whom, in what quantity and under which requisition. It links to OfflineTransaction by
 * transaction_id and owns its references, udfs, bundle components and lines. With the cascade
 * setting, one recursive insert or delete saves or drops the whole tree.
 */
using System;
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    public class TransactionDetail
    {
        [PrimaryKey, AutoIncrement, NotNull]
        public int trans_detail_id { get; set; }

        [ForeignKey(typeof(OfflineTransaction)), NotNull]
        public int transaction_id { get; set; }

        [MaxLength(256)]
        public string issue_to { get; set; }

        [MaxLength(256)]
        public string returned_by { get; set; }

        [MaxLength(45)]
        public string loc_mnemonic { get; set; }

        [MaxLength(256)]
        public string item_name { get; set; }

        [MaxLength(256)]
        public string item_short_description { get; set; }

        [MaxLength(256)]
        public string item_long_description { get; set; }

        [MaxLength(256)]
        public string issue_Uom { get; set; }

        /// <summary>
        /// qty, openQty and previousQty have no NotNull mark, but as plain ints they read zero when
        /// unset.
        /// </summary>
        public int qty { get; set; }

        public int openQty { get; set; }

        public int previousQty { get; set; }

        public Guid? LocationID { get; set; }

        public Guid? BinID { get; set; }

        [MaxLength(1024)]
        public string note { get; set; }

        [MaxLength(256)]
        public string user_name { get; set; }

        [MaxLength(45)]
        public string map { get; set; }

        [MaxLength(45)]
        public string req_num { get; set; }

        /// <summary>
        /// due_date is a non-nullable DateTime, so an unset value stays DateTime.MinValue.
        /// </summary>
        public DateTime due_date { get; set; }

        [MaxLength(256)]
        public string req_type { get; set; }

        /// <summary>
        /// Unlike LocationID and BinID, ItemID is a plain Guid and cannot be null.
        /// </summary>
        public Guid ItemID { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<OfflineReferences> refs { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<OfflineUdf> udfs { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<OfflineBundleComponent> offline_Bundle_Components { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<OfflineLine> offline_Lines { get; set; }
    }
}
