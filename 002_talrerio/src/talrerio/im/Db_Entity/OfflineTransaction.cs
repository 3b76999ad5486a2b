/*
 * Root record of an offline transaction: its type, a batch flag and an optional location id, with
 * failed attempts and details attached as cascading child lists.
 */
using System;
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace talrerio.im.Db_Entity
{
    public class OfflineTransaction
    {
        [PrimaryKey]
        [NotNull]
        [AutoIncrement]
        public int transaction_id { get; set; }

        [NotNull]
        [MaxLength(45)]
        public string transaction_type { get; set; }
        public bool is_batch { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<FailedTransaction> FailedTransactions { get; set; }

        public Guid? LocationID { get; set; }

        /// <summary>
        /// Cascade means that recursive saves, reads and deletes of this row also reach its detail
        /// rows.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<TransactionDetail> transactionDetail { get; set; }
    }
}
