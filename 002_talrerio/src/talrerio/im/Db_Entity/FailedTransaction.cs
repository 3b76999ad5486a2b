/*
 * Records one failed sync of an offline transaction, with its time and location. The error
 * messages are stored as child FailTransactionReason rows linked by failed_txn_id. The cascade
 * setting saves and deletes these reasons together with their parent.
 */
using System;
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;
namespace talrerio.im.Db_Entity
{
    public class FailedTransaction
    {
        [PrimaryKey, AutoIncrement, NotNull]
        public int id { get; set; }


        [ForeignKey(typeof(OfflineTransaction))]
        public int transaction_id { get; set; }

        public DateTime datetime { get; set; }

        public Guid? LocationID { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<FailTransactionReason> fail_reasons { get; set; }
    }

    public class FailTransactionReason
    {
        [PrimaryKey, AutoIncrement, NotNull]
        public int error_id { get; set; }

        [MaxLength(2048)]
        public string error_message { get; set; }

        [ForeignKey(typeof(FailedTransaction))]
        public int failed_txn_id { get; set; }
    }
}
