/*
 * Queues cycle counts as offline transactions in the local SQLite store, removes a location's
 * stored inventory and restock requisitions, and reads back queued and failed transactions by
 * location. OfflineCycleCount looks up each item's stored inventory at Settings.CurrentLocationID
 * to record a previous quantity. It copies the count fields and UDFs into TransactionDetail rows
 * and saves the parent transaction with its children in one repository call, then returns a built
 * OK response. The three read methods log exceptions and return an empty list or false, so callers
 * see a failure the same way as having no data.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using talrerio.im.Db_Entity;
using talrerio.im.Entity;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.Sync.DAL;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization.Json;
using talrerio.im.Helpers;
using QuasaLio.BusinessLayer.Entity;
using QuasaLio.BusinessLayer.Utility;
using Newtonsoft.Json;
using SQLiteNetExtensions.Extensions;
using SQLite;
using Xamarin.Essentials;

namespace talrerio.im.DM
{
    public sealed partial class DataManager 
    {
        /// <summary>
        /// An SQLiteException becomes a custom error carrying the DBException code, while any other
        /// exception is logged and rethrown. An empty cycleCountInvs list still saves a transaction
        /// header with no details.
        /// </summary>
        public async Task<ResponseDetails> OfflineCycleCount(Entity.TransactionType transactionType, List<CycleCountInv> cycleCountInvs)
        {
            try
            {
                var offlineTransactionWithChild = new OfflineTransaction();
                var transactionDetails = new List<TransactionDetail>();
                offlineTransactionWithChild.transaction_type = transactionType.ToString();
                // The header location and the inventory lookup use the current setting, but each
                // detail's LocationID comes from the count's own LocID, so the two need not match.
                offlineTransactionWithChild.LocationID = Settings.CurrentLocationID;

                foreach (var cycleCountInv in cycleCountInvs)
                {
                    // If no inventory row matches the item at the current location, inventory is
                    // null and previousQty ends up as 0.
                    var inventory = await InventoryRepository.Get(x => x.ItemID == cycleCountInv.ItemID && x.InventoryLocationID == Settings.CurrentLocationID);
                    // A null Quantity converts to an empty string, which fails to parse and leaves
                    // previousQty at 0. A value whose text is not a whole number, such as 4.5,
                    // also fails and gives 0 rather than throwing.
                    int.TryParse(Convert.ToString(inventory?.Quantity), out int previousQty);
                    var transactionDetail = new TransactionDetail()
                    {
                        map = cycleCountInv._Map,
                        loc_mnemonic = cycleCountInv._LocMnemonic,
                        item_name = cycleCountInv._ItemID,
                        ItemID = cycleCountInv.ItemID,
                        qty = cycleCountInv._Qty,
                        note = cycleCountInv._Note,
                        user_name = cycleCountInv._UserName,
                        previousQty = previousQty,
                        LocationID = cycleCountInv.LocID,
                        BinID = cycleCountInv.BinID


                    };

                    // UDFs are copied only when both the container and its inner list exist;
                    // otherwise udfs is left unset on the detail.
                    if (cycleCountInv.Udfs != null && cycleCountInv.Udfs.Udf != null)
                    {
                        var offlineUdfModelList = new List<OfflineUdf>();
                        foreach (DestockUDF destockUDF in cycleCountInv.Udfs.Udf)
                        {
                            var offlineUdfModel = new OfflineUdf
                            {
                                name = destockUDF._Name,
                                value = destockUDF._Value,
                            };
                            offlineUdfModelList.Add(offlineUdfModel);

                        }
                        transactionDetail.udfs = offlineUdfModelList;
                    }
                    // Add all transaction details to list 
                    transactionDetails.Add(transactionDetail);
                }
                offlineTransactionWithChild.transactionDetail = transactionDetails;
                // The parent and its detail and UDF children are written in this single call,
                // after every item's inventory lookup has finished.
                await _offlineTranRepo.SaveOfflineTransactionsWithChildren(offlineTransactionWithChild);
                var successResult = _utility.GetEmptyResponse();
                // The status code is stored as the string "200" and the text as "OK", with no
                // body.
                successResult.ResponseMessage.Status._Code = ((int)HttpStatusCode.OK).ToString();
                successResult.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                successResult.ResponseMessage.Body = null;
                return successResult;
            }
            catch (SQLiteException sqlExp)
            {
                App.LoggingService.Info("Database exception in OfflineCycleCount API : " + sqlExp.Message);
                return GetCustomError(sqlExp.Message, ((int)Utility.Constants.WSExceptions.DBException).ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in OfflineCycleCount API :"+ex.Message);
                throw ex;
            }
        }
        /// <summary>
        /// Returns false on an SQLiteException and rethrows any other exception. Inventory is
        /// deleted before requisitions, and this method does not restore it if the requisition step
        /// then fails.
        /// </summary>
        public async Task<bool> DeleteLocationLevelData(Loc location)
        {
            try
            {
                var inventoryData = await InventoryRepository.GetAllWithChildren(x => x.InventoryLocationID == location.ID);
                // A null result makes the comparison false, so the delete call is skipped for both
                // null and empty results.
                if (inventoryData?.Count > 0)
                {
                    await InventoryRepository.DeleteAllWithChildren(inventoryData, 1);
                }
                // Requisitions are matched by their destination location, not their source.
                var restockReqData = await RestockRequisitionRepository.GetAllWithChildren(x => x.DestinationInventoryLocationID == location.ID);
                if (restockReqData?.Count > 0)
                {
                    await RestockRequisitionRepository.DeleteAllWithChildren(restockReqData, 1);

                }


                return true;
            }
            catch (SQLiteException sqlExp)
            {
                App.LoggingService.Info("Database exception in UpdateLocationLevelData API : " + sqlExp.Message);
                return false;
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in UpdateLocationLevelData API :"+ex.Message);
                throw ex;
            }
        }
        public async Task<List<OfflineTransaction>> GetOfflineTransactionsBasedOnLocation(Guid? locID)
        {
            List<OfflineTransaction> offlineTransactionList = new List<OfflineTransaction>();
            // On any exception the preassigned empty list is returned, so the result is never null
            // here unless the repository itself returns null.
            try
            {
                offlineTransactionList = await _offlineTranRepo.GetAllWithChildren(x => x.LocationID == locID);
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in offlineTransactions :"+ex.Message);
            }
            return offlineTransactionList;
        }
        public async Task<List<FailedTransaction>> GetFailedTransactionsBasedLocation(Guid locationID)
        {
            List<FailedTransaction> failedTransactionList = new List<FailedTransaction>();
            try
            {
                // Unlike the offline query, this takes a non-nullable location ID.
                failedTransactionList = await _failedTransactionRepo.GetAllWithChildren(x => x.LocationID == locationID);
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in Getting failedTransactions :"+ex.Message);
            }
            return failedTransactionList;
        }
        /// <summary>
        /// Checks the current location from Settings rather than a parameter. Returns false both
        /// when nothing matches and when the query throws.
        /// </summary>
        public async Task<bool> CheckExistInFailedTransaction()
        {
            bool isExist = false;
            try
            {
                var failedOfflineTransaction = await _failedTransactionRepo.GetAllWithChildren(x => x.LocationID == Settings.CurrentLocationID);
                // The null check guards against the repository returning null instead of an empty
                // list.
                if (failedOfflineTransaction != null && failedOfflineTransaction.Any())
                {
                    isExist = true;
                }
            }
           catch (Exception ex)
            {
                App.LoggingService.Info("Exception in Getting CheckExistInFailedTransaction :"+ex.Message);
            }
            return isExist;
        }
    }
}
