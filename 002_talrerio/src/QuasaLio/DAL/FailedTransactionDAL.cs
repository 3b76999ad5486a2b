using System;
using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using QuasaLio.Database;
using SQLiteNetExtensionsAsync.Extensions;

namespace QuasaLio.DAL
{
    #region FailedTransactionRepository
    /// <summary>
    /// Failed transaction repository.
    /// </summary>
    public class FailedTransactionRepository : Repository<FailedTransaction>
    {
       

        /// <summary>
        /// Saves the offline failed transaction.
        /// </summary>
        /// <returns>The offline failed transaction.</returns>
        /// <param name="failedTransaction">Failed transaction.</param>
        public async Task SaveOfflineFailedTransaction(FailedTransaction failedTransaction)
        {
            // Stores only the transaction row. Related children are not written.
            await Insert(failedTransaction);
        }


        /// <summary>
        /// Saves the offline failedtransaction with children.
        /// </summary>
        /// <returns>The offline failedtransaction with children.</returns>
        /// <param name="failedTransaction">Failedtransaction.</param>
        public async Task SaveOfflineFailedTransactionWithChildren(FailedTransaction failedTransaction)
        {
            // Also writes the related child objects that the extensions library knows about, and
            // not just the parent row.
            await InsertWithChildren(failedTransaction);
        }
    }
    #endregion

    #region FailedTransactionReasonRepository
    /// <summary>
    /// Failed transaction reason repository.
    /// </summary>
    public class FailedTransactionReasonRepository : Repository<FailTransactionReason>
    {
       
    }
    #endregion
}
