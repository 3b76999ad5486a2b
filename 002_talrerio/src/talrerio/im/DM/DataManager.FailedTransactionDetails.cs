/*
 * Reads the failed transactions stored for a location and either pairs each one with its offline
 * transaction record or counts them. Both methods filter the failed-transaction repository by
 * location ID. The count is also written to the shared configuration and sent to any registered
 * listener before it is returned. SQLite errors are logged and swallowed, and other exceptions are
 * logged and rethrown.
 */
using QuasaLio.BusinessLayer;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DAL;
using talrerio.im.Db_Entity;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace talrerio.im.DM
{
    public sealed partial class DataManager
    {
        
        /// <summary>
        /// Uses the current location from Settings. Returns null if the query returns null or
        /// throws a SQLite error. If a SQLite error occurs inside the loop, the entries built so
        /// far are returned.
        /// </summary>
        public async Task<List<FailedTransactionWithDetails>> GetFailedTransactionsWithDetails()
        {
            List<FailedTransactionWithDetails> failedTransactionsWithDetails = null;
            try
            {
                var failedTransactions = await _failedTransactionRepo.GetAllWithChildren(x => x.LocationID == Settings.CurrentLocationID);
                if (failedTransactions != null)
                {
                    failedTransactionsWithDetails = new List<FailedTransactionWithDetails>();
                    foreach (var fail in failedTransactions)
                    {
                        // Each offline record is looked up by the failed entry's transaction_id
                        // and awaited in turn, so lookups run one at a time in list order.
                        FailedTransactionWithDetails failedtransaction = new FailedTransactionWithDetails()
                        {
                            OfflineTransaction = await _offlineTranRepo.GetWithChildren(fail.transaction_id),
                            FailedTransaction = fail
                        };
                        failedTransactionsWithDetails.Add(failedtransaction);
                    }   
                }

            }
            catch (SQLite.SQLiteException sqlEx)
            {
                App.LoggingService.Info("Database exception in GetFailedTransactions API : " + sqlEx.Message);
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in GetFailedTransactions API :" + ex.Message);
                throw ex;
            }
            return failedTransactionsWithDetails;
            
        }
        
        /// <summary>
        /// If the repository returns null, the count already stored in the configuration is
        /// returned unchanged. A SQLite error returns 0.
        /// </summary>
        public async Task<int> GetFailedTransactionCount(Guid locationId)
        {
            try
            {
                var failedTransactions = await _failedTransactionRepo.GetAllWithChildren(x => x.LocationID == locationId);
                if (failedTransactions != null)
                {
                    _configuration.FailedTransactionsCount = failedTransactions.Count();
                    // The listener is optional and is only notified when one is registered.
                    if(_failedCountUpdateListener != null)
                    {
                        _failedCountUpdateListener.OnFailedCountUpdate(_configuration.FailedTransactionsCount);
                    }
                }
                return _configuration.FailedTransactionsCount ;
            }
            catch (SQLite.SQLiteException sqlEx)
            {
                App.LoggingService.Info("Database exception in GetFailedTransactions API : " + sqlEx.Message);
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in GetFailedTransactionCount API :" + ex.Message);
                throw ex;
            }
            return 0;
        }
    }
}
