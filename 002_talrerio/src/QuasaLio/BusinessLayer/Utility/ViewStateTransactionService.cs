/*
 * Keeps view state rows keyed by TransKey on top of the generic repository. Every write first
 * looks the row up by key with Get. It then either updates the found row in place or inserts a new
 * one, so an existing row keeps its auto-increment Id. Save and UpdateJsonContent insert when the
 * key is missing, while UpdateSubJsonContent does nothing in that case.
 */
namespace QuasaLio.BusinessLayer.Utility
{
    using QuasaLio.DAL;
    using System;
    using System.Threading.Tasks;
    using QuasaLio.BusinessLayer.Entity;

    /// <summary>
    /// ViewState Transactions service
    /// </summary>
    public class ViewStateTransactionService : Repository<ViewStateTransaction>
    {
        /// <summary>
        /// To Save Transaction
        /// </summary>
        /// <param name="transaction">transaction</param>
        public async Task Save(ViewStateTransaction transaction)
        {
            var tmp = await this.Get(x => x.TransKey == transaction.TransKey);
            if(tmp == null)
            {
                await Insert(transaction);
            }
            else
            {
                // Only the two content fields are copied onto the found row, so its Id and key
                // stay as stored.
                tmp.JsonContent = transaction.JsonContent;
                tmp.SubJsonContent = transaction.SubJsonContent;
                await Update(tmp);
            }
        }

        /// <summary>
        /// Update SubJsonContent
        /// </summary>
        /// <param name="transKey">transKey</param>
        /// <param name="subJsonContent">subJsonContent</param>
        /// <returns></returns>
        public async Task UpdateSubJsonContent (string transKey, string subJsonContent)
        {
            var tmp = await this.Get(x => x.TransKey == transKey);
            if (tmp != null)
            {
                tmp.SubJsonContent = subJsonContent;
                await Update(tmp);
            }
        }

        /// <summary>
        /// Update Json Content
        /// </summary>
        /// <param name="transKey">transKey</param>
        /// <param name="jsonContent">jsonContent</param>
        /// <returns></returns>
        public async Task UpdateJsonContent (string transKey, string jsonContent)
        {
            var tmp = await this.Get(x => x.TransKey == transKey);
            if (tmp == null)
            {
                // The new row carries only the key and JsonContent; SubJsonContent stays null
                // until Save or UpdateSubJsonContent sets it.
                await Insert(new ViewStateTransaction { JsonContent = jsonContent, TransKey = transKey });
            }
            else
            {
                tmp.JsonContent = jsonContent;
                await Update(tmp);
            }
        }

        /// <summary>
        /// To Delete Single Transaction
        /// </summary>
        /// <returns>Retruns task</returns>
        public async Task Delete(string TransKey)
        {
            var tmp = await this.Get(x => x.TransKey == TransKey);
            if(tmp != null)
            {
                 // tmp is an entity, so this call binds to the repository's entity overload rather
                 // than recursing into this string overload; an unknown key is ignored.
                 await Delete(tmp);
            }
        }

        /// <summary>
        /// To Delete All Viewstate Transaction
        /// </summary>
        /// <returns>Return task</returns>
        public async Task DeleteAllTrans()
        {
            await DeleteAllFromTable();
        }
    }
}
