using System;
using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using QuasaLio.Database;
using SQLiteNetExtensionsAsync.Extensions;

namespace QuasaLio.DAL
{
    /// <summary>
    /// Offline transaction repository.
    /// </summary>
    public class OfflineTransactionRepository : Repository<OfflineTransaction>
    {
       

        /// <summary>
        /// Saves the offline transaction.
        /// </summary>
        /// <returns>The offline transaction.</returns>
        /// <param name="offlineTransaction">Offline transaction.</param>
        public async Task<int> SaveOfflineTransaction(OfflineTransaction offlineTransaction)
        {
            // Returns the int result of Insert to the caller.
            return await Insert(offlineTransaction);
        }


        /// <summary>
        /// Saves the offline transactions with children.
        /// </summary>
        /// <returns>The offline transactions with children.</returns>
        /// <param name="entity">Entity.</param>
        public async Task SaveOfflineTransactionsWithChildren(OfflineTransaction entity)
        {
            // Writes the related child objects along with the transaction. Only inserts are done,
            // so saving the same transaction twice is not guarded against.
            await InsertWithChildren(entity);
        }
    }
}
