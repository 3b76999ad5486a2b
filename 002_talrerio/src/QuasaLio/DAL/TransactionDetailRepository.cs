using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using SQLiteNetExtensionsAsync.Extensions;

namespace QuasaLio.DAL
{
    /// <summary>
    /// Repository for offline TransactionDetail rows; only visible inside this assembly.
    /// </summary>
    internal class TransactionDetailRepository : Repository<TransactionDetail>
    {
        /// <summary>
        /// Save transaction when offline: save the transaction 
        /// withount any children relationships
        /// </summary>
        /// <param name="transactionDetail">transaction details</param>
        /// <returns>number of transactions saved</returns>
        public async Task<int> SaveOfflineTransaction(TransactionDetail transactionDetail)
        {
            // Returns the row count reported by Insert; child line items are not saved by this
            // call.
            return await this.Insert(transactionDetail);
        }

        /// <summary>
        /// Save transaction with net line items when offline: save the transaction
        /// with child relationship to TransactionLineItem
        /// </summary>
        /// <param name="entity">transaction with child relationship</param>
        /// <returns>Completed Task</returns>
        public async Task SaveOfflineTransactionsWithChildren(TransactionDetail entity)
        {
            // Inserts the transaction together with its child rows in one call, so children need
            // no separate save.
            await this.InsertWithChildren(entity);
        }


    }
}
