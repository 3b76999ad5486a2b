/*
 * Builds the app's response envelopes from the local SQLite store, for item info lookups (single
 * barcode scan or batch) and requisition lists (restock, inbound transfer, outbound) filtered to
 * the current location, converting rows to business objects through the DAL-to-SAL converters. It
 * also posts notification subscription changes to the server, removes failed offline transactions
 * and refreshes their count, wraps generic PUT/DELETE calls that run only with a connection, and
 * clears groups of local tables. The fetch methods share one error mapping: MPException shows an
 * alert and returns code 1000, SQLiteException returns code 1100 with the exception message, and
 * other exceptions are logged and rethrown. GetRequisitonDetailsOffline differs by turning every
 * exception into a 1100 error.
 */
using QuasaLio;
using QuasaLio.BusinessLayer.Entity.DeltaDBModels;
using QuasaLio.DAL;
using QuasaLio.Logger;
using QuasaLio.Sync.DAL;

using talrerio.im.Db_Entity;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Listeners;
using talrerio.im.Utility;

using Newtonsoft.Json;

using Plugin.GoogleAnalytics;
using Plugin.Permissions.Abstractions;
using Plugin.RestClient;

using SQLite;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;

using Device = Xamarin.Forms.Device;

namespace talrerio.im.DM
{
    /// <summary>
    /// All the API calls are validated here before returning to the callers
    /// </summary>
    public sealed partial class DataManager
    {
        /// <summary>
        /// Reads item details from the local database, scoped by Settings.CurrentLocationID, and
        /// wraps them in a ResponseDetails whose Body.Items holds the converted items.
        /// </summary>
        public async Task<ResponseDetails> GetItemInfoDetails(string companyMnemonic, string token, string appUrl,
          List<ItemInfoRequestItem> itemInfoReqItems, string locationMnemonic, bool forceOffline = false, bool isBarCodeScan = false)
        {
            ResponseDetails responseDetails = null;
            try
            {
                // Starts from an empty envelope so the success path only has to fill Items and the
                // status text; the not-found path instead nulls Body and attaches an empty Error.
                responseDetails = _utility.GetEmptyResponse();
                List<ItemInventoryModel> dbInvList = new List<ItemInventoryModel>();

                //if its a barcode scan then only one item can be fetched
                //so directly query SQLite again for that particular itemnumber
                //dont combine the 2 because here query will be for item_number and not id same as below GetItemInfo()
                if (isBarCodeScan)
                {
                    // Only the first request item's Id is searched; if that element is null the ?.
                    // passes a null Id. An empty request list throws ArgumentOutOfRangeException
                    // here, which the general catch logs and rethrows.
                    dbInvList = (await ComponentItemRepository.SearchInventoryItems(Convert.ToString(talrerio.im.Helpers.Settings.CurrentLocationID),
                       itemInfoReqItems[0]?.Id, 0, 1, false, isBarCodeScan)).result;

                    // Attachment details are added only on the barcode path, before conversion, so
                    // the converter sees them; the batch GetItemInfo path below gets no separate
                    // call here.
                    dbInvList = await ComponentItemRepository.AddItemAttachmentsInfo(dbInvList);
                }
                else
                {
                    // Batch path resolves every requested item in one repository call for the
                    // current location.
                    dbInvList = await ComponentItemRepository.GetItemInfo(itemInfoReqItems,
                        Convert.ToString(talrerio.im.Helpers.Settings.CurrentLocationID));
                }


                // A null list and an empty list both give the same not-found shape, with the
                // status text left as the empty response set it.
                if (dbInvList != null && dbInvList.Count > 0)
                {
                    // The converter also receives the configured default location along with the
                    // inventory rows.
                    responseDetails.ResponseMessage.Body.Items = await _dAL2SALConverterDelta.DAL2SALItemInfo(dbInvList, _configuration.DefaultLocation);
                    responseDetails.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                }
                else
                {
                    responseDetails.ResponseMessage.Body = null;
                    responseDetails.ResponseMessage.Error = new Entity.Error();
                }
            }
            catch (MPException e)
            {
                // Network-layer failures are shown to the user first, then returned as a code 1000
                // error instead of being thrown.
                await ShowExceptionAlert(e);
                responseDetails = GetCustomError(AppResources.NetworkError, 1000.ToString());
            }
            catch (SQLiteException e)
            {
                App.LoggingService.Info("Database exception in GetItemInfoDetails API : " + e.Message);
                // Database failures are not shown; the caller gets code 1100 with the SQLite
                // message as the error text.
                responseDetails = GetCustomError(e.Message, 1100.ToString());
            }
            catch (Exception e)
            {
                // Any other exception is only logged at Info level and then propagates to the
                // caller.
                App.LoggingService.Info("Exception in GetItemInfoDetails API :" + e.Message);
                throw e;
            }
            return responseDetails;
        }
        /// <summary>
        /// Flattens an item's per-location data into Inventory rows and their bins into
        /// InventoryBin rows, appending to both caller-owned lists without clearing them. Each bin
        /// goes both into its own inventory's InventoryBins and into the shared flat list. Example:
        /// an item with two Loc entries, the first holding three bins and the second with Bins
        /// null, adds 2 Inventory rows and 3 InventoryBin rows, and the second row's InventoryBins
        /// is never assigned.
        /// </summary>
        private async void setDBInventoryList(List<Db_Entity.Inventory> dbInventoryList, List<Db_Entity.InventoryBin> dbInventoryBinList, Entity.Item item)
        {
            // With no Locs nothing is added; Locs.Loc itself is iterated without a null check.
            if (item.Locs != null)
            {
                foreach (var loc in item.Locs.Loc)
                {
                    // Numeric text fields pass through _utility.ConvertInt, while replenish
                    // method, UOM factor, issue UOM, auto replenish and blocked are copied as
                    // given.
                    Db_Entity.Inventory inv = new Db_Entity.Inventory()
                    {
                        item_name = item._Id,
                        loc_mnemonic = loc._Mnemonic,
                        max = _utility.ConvertInt(loc._Max),
                        min = _utility.ConvertInt(loc._Min),
                        qoh = _utility.ConvertInt(loc._QOH),
                        pxfer_in_q = _utility.ConvertInt(loc._PXferInQ),
                        pxfer_out_q = _utility.ConvertInt(loc._PXferOutQ),
                        p_issue_q = _utility.ConvertInt(loc._PIssueQ),
                        p_restock_q = _utility.ConvertInt(loc._PRestockQ),
                        repl_method = loc._ReplMethod,
                        roq = _utility.ConvertInt(loc._ROQ),
                        uom_conv_factor = loc._UOMConvFactor,
                        issue_uom = loc._IssueUOM,
                        auto_replenish = loc._AutoReplenish,
                        blocked = loc._Blocked,
                        crit = _utility.ConvertInt(loc._Crit),
                    };
                    if (loc.Bins != null)
                    {
                        List<Db_Entity.InventoryBin> binList = new List<Db_Entity.InventoryBin>();
                        foreach (var bin in loc.Bins.Bin)
                        {
                            // The bin's link value is read from the Inventory object just built;
                            // the initializer above does not set item_n_loc, so the bin gets
                            // whatever the Inventory type itself reports. Bin qoh is copied
                            // without conversion.
                            Db_Entity.InventoryBin input = new Db_Entity.InventoryBin()
                            {
                                map = bin._Map,
                                qoh = bin._QOH,
                                item_n_loc = inv.item_n_loc
                            };
                            binList.Add(input);
                            dbInventoryBinList.Add(input);
                        }
                        inv.InventoryBins = binList;
                    }
                    dbInventoryList.Add(inv);
                }
            }
        }

        /// <summary>
        ///  calls the API - fetch & decodes the response back
        /// </summary>
        /// <param name="companyMnemonic"></param>
        /// <param name="token"></param>
        /// <param name="appUrl"></param>
        /// <param name="locMnemonic"></param>
        /// <param name="reqType"></param>
        /// <param name="reqNum"></param>
        /// <param name="reqBoundType"></param>
        /// <returns></returns>
        public async Task<ResponseDetails> GetRequisitionDetails(string companyMnemonic, string token, string appUrl, string locMnemonic,
          string reqType, string reqNum = null, string reqBoundType = null)
        {
            // reqType picks one of three queries. All of them use Settings.CurrentLocationID
            // rather than locMnemonic, filter by reqNum, and drop Completed requisitions. A null
            // reqType throws on Equals and is rethrown by the general catch.
            ResponseDetails responseDetails = null;
            try
            {
                responseDetails = _utility.GetEmptyResponse();

                //if its a restock
                if (reqType.Equals(Constants.RESTOCK_REQ))
                {
                    // Restock requisitions for the current location, optionally narrowed to one
                    // requisition number.
                    var result = await RestockRequisitionRepository.GetRestockRequisition(Convert.ToString(talrerio.im.Helpers.Settings.CurrentLocationID),
                       reqNum);

                    List<ReceiveRequisitionModel> dbRestockList = result.result;
                    // totalRecord comes from the repository and is not recounted after the
                    // Completed filter. Example: 5 rows returned with totalRecord 5, 2 of them
                    // Completed, gives 3 requisitions in the body and TotalRecords "5".
                    int totalRecord = result.totalRecord;

                    //on FE we should only show active ones
                    dbRestockList = dbRestockList.Where(x => x.CurrentState != RequistionState.Completed).ToList();

                    if (dbRestockList != null)
                    {
                        // Restock rows use the restock-specific converter and end up in
                        // Body.RestockReqs.
                        List<Entity.Requisition> restockList = await _dAL2SALConverterDelta.DAL2SALRestockRequisition(dbRestockList);
                        responseDetails.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                        responseDetails.ResponseMessage.Status._TotalRecords = totalRecord.ToString();
                        responseDetails.ResponseMessage.Body.RestockReqs = new Entity.RestockReqs()
                        {
                            RestockReq = restockList
                        };
                    }
                    else
                    {
                        responseDetails.ResponseMessage.Error = new Entity.Error();
                        responseDetails.ResponseMessage.Body = null;
                    }
                }
                else if (reqType.Equals(Constants.TRANSFER_REQ))
                {
                    //get the list of all transfer in requisitions
                    var result = await TransferRequistionRepository.GetTransferRequisitionForReceive(Convert.ToString(talrerio.im.Helpers.Settings.CurrentLocationID),
                       reqNum);
                    // Inbound transfers are read with the receive query, so this branch lists
                    // requisitions the location can receive.
                    List<ReceiveRequisitionModel> dbTransferInList = result.result;
                    int totalRecord = result.totalRecord;

                    dbTransferInList = dbTransferInList.Where(x => x.CurrentState != RequistionState.Completed).ToList();

                    //if the object is not NULL - this means records were available hence go ahead and convert DB to Business Object
                    if (dbTransferInList != null)
                    {
                        // The TRANSFER_REQ constant tells the shared transfer converter that these
                        // are inbound records.
                        List<Entity.Requisition> transferInList = await _dAL2SALConverterDelta.DAL2SALTransferRequisition(dbTransferInList, Constants.TRANSFER_REQ);
                        responseDetails.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                        responseDetails.ResponseMessage.Status._TotalRecords = totalRecord.ToString();
                        responseDetails.ResponseMessage.Body.TransferReqs = new Entity.TransferReqs()
                        {
                            TransferReq = transferInList
                        };
                    }
                    else
                    {
                        responseDetails.ResponseMessage.Error = new Entity.Error();
                        responseDetails.ResponseMessage.Body = null;
                    }
                }
                else
                {
                    // Any reqType other than restock or transfer, including an unrecognised
                    // string, falls into this outbound query.
                    var result = await TransferRequistionRepository.GetOutboundRequisition(Convert.ToString(talrerio.im.Helpers.Settings.CurrentLocationID),
                       reqNum);

                    int totalRecord = result.totalRecord;
                    List<ReceiveRequisitionModel> requisitions = result.result;
                    requisitions = requisitions.Where(x => x.CurrentState != RequistionState.Completed).ToList();

                    if (requisitions != null)
                    {
                        // Outbound results are converted with OUTBOUND_TRANSFER_REQ but placed in
                        // Body.TransferReqs like inbound transfers, so callers tell them apart
                        // only by the reqType they passed.
                        List<Entity.Requisition> reqList = await _dAL2SALConverterDelta.DAL2SALTransferRequisition(requisitions, Constants.OUTBOUND_TRANSFER_REQ);
                        responseDetails.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                        responseDetails.ResponseMessage.Status._TotalRecords = totalRecord.ToString();
                        responseDetails.ResponseMessage.Body.TransferReqs = new Entity.TransferReqs()
                        {
                            TransferReq = reqList
                        };
                    }
                    else
                    {
                        responseDetails.ResponseMessage.Error = new Entity.Error();
                        responseDetails.ResponseMessage.Body = null;
                    }
                }

            }
            catch (MPException e)
            {
                // Same error mapping as GetItemInfoDetails: alert plus code 1000 for network
                // errors, code 1100 for database errors.
                await ShowExceptionAlert(e);
                responseDetails = GetCustomError(AppResources.NetworkError, 1000.ToString());
            }
            catch (SQLiteException e)
            {
                App.LoggingService.Info("Database exception in GetRequisitionDetails API : " + e.Message);
                responseDetails = GetCustomError(e.Message, 1100.ToString());
            }
            catch (Exception e)
            {
                App.LoggingService.Info("Exception in GetRequisitionDetails API :" + e.Message);
                throw e;
            }
            return responseDetails;
        }
        /// <summary>
        /// offline version for requistion fetch.
        /// </summary>
        /// <param name="req_num"></param>
        /// <returns></returns>
        public async Task<ResponseDetails> GetRequisitonDetailsOffline(string req_num, string req_type)
        {
            // Looks up a single requisition by number with _requisitionRepo and the older
            // _dAL2SALConverter instead of the delta repositories used above. Every failure,
            // including unexpected exceptions, is returned as a code 1100 error rather than
            // thrown.
            ResponseDetails responseDetails = _utility.GetEmptyResponse();
            try
            {
                // A null or empty number skips the lookup and falls through to the not-found
                // error.
                if (!string.IsNullOrEmpty(req_num))
                {
                    Db_Entity.Requisition req = await _requisitionRepo.GetWithChildren(req_num);
                    if (req != null)
                    {
                        // The one record is wrapped in a list so the list converter can be reused;
                        // the result still holds at most that one requisition.
                        List<Entity.Requisition> reqList = _dAL2SALConverter.DAL2SALRequisition(new List<Db_Entity.Requisition> { req });
                        if (reqList != null)
                        {
                            // req_type only chooses the body slot. Anything other than RESTOCK_REQ
                            // goes to TransferReqs, and a null req_type throws here and ends as a
                            // 1100 error.
                            if (req_type.Equals(Constants.RESTOCK_REQ))
                            {
                                responseDetails.ResponseMessage.Body.RestockReqs = new Entity.RestockReqs()
                                {
                                    RestockReq = reqList
                                };
                            }
                            else
                            {
                                responseDetails.ResponseMessage.Body.TransferReqs = new Entity.TransferReqs()
                                {
                                    TransferReq = reqList
                                };
                            }
                            responseDetails.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                            // The early return is the only way out with an OK status; every other
                            // path reaches the not-found error below.
                            return responseDetails;
                        }
                    }
                }
                // A missing number, a missing record or a null conversion all produce this same
                // error, and Body is cleared so callers cannot read stale lists.
                responseDetails = GetCustomError("Can't find item from database", 1100.ToString());
                responseDetails.ResponseMessage.Body = null;

            }
            catch (SQLiteException e)
            {
                App.LoggingService.Info("Database exception in GetRequisitionDetails API : " + e.Message);
                responseDetails = GetCustomError(e.Message, 1100.ToString());
            }
            catch (Exception e)
            {
                App.LoggingService.Info("Exception in GetRequisitionDetails API :" + e.Message);
                responseDetails = GetCustomError(e.Message, 1100.ToString());
            }
            return responseDetails;
        }

        /// <summary>
        /// Sends a subscribe or unsubscribe request for one notification, then mirrors an OK result
        /// into the cached _userDatabase.Notifications entry. Server details and the user name come
        /// from _configuration, not from parameters.
        /// </summary>
        public async Task<ResponseDetails> PostNotificationChange(string notificationName, bool newValue)
        {
            ResponseDetails responseDetails = _utility.GetEmptyResponse();
            try
            {
                RestClient<Db_Entity.Notification> restClient = new RestClient<Db_Entity.Notification>();
                // true maps to "Subscribe" and false to "Unsubscribe"; these are the action
                // strings RestClient sends.
                string action = newValue ? "Subscribe" : "Unsubscribe";
                var notificationItems = new List<PostNotificationItem>
                    {
                        new PostNotificationItem { _Name = notificationName, _OwnerCompany = "Garterix0000" }
                    };
                responseDetails = await restClient.PostNotificationChange(_configuration.ParentCompany, _configuration.Token,
                    _configuration.AppEndPoint, action, _configuration.UserDetails._UserName, notificationItems);
                // A null response is returned as is, and the local copy is left untouched.
                if (responseDetails != null)
                {
                    //update the local copy only if response was successful
                    if (responseDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()) &&
                        _userDatabase.Notifications != null)
                    {
                        // The UI-facing name is translated through Constants.NotificationCodeDict
                        // before matching the stored name; a name missing from the dictionary
                        // throws KeyNotFoundException, which is logged and rethrown.
                        Db_Entity.Notification currNotification = _userDatabase.Notifications.Find(x => x.name.Equals(Constants.NotificationCodeDict[notificationName]));
                        if (currNotification != null)
                        {
                            // Only the in-memory object changes here; nothing in this method
                            // writes it to the database.
                            currNotification.subscribed = newValue;
                        }
                    }
                }

            }
            catch (SQLiteException e)
            {
                App.LoggingService.Info("Database exception in GetRequisitionDetails API : " + e.Message);
                responseDetails = GetCustomError(e.Message, 1100.ToString());
            }
            catch (Exception e)
            {
                App.LoggingService.Info("Exception in GetRequisitionDetails API :" + e.Message);
                throw e;
            }
            return responseDetails;
        }

        /// <summary>
        /// Deletes a failed transaction and its offline source, but only when it belongs to the
        /// current location; otherwise nothing is removed and the debug line at the end is logged.
        /// </summary>
        public async Task RemoveFailedTransactionWithDetails(FailedTransactionWithDetails failedTransactionWithDetails)
        {
            try
            {
                if (talrerio.im.Helpers.Settings.CurrentLocationID == failedTransactionWithDetails.FailedTransaction.LocationID)
                {
                    // The failed record is removed first so that the count refresh on the next
                    // line already reflects the deletion and notifies the listener with the new
                    // number.
                    await _failedTransactionRepo.DeleteWithChildren(failedTransactionWithDetails.FailedTransaction);
                    await GetFailedTransactionCount();
                    // The offline transaction is deleted last; if this step throws a
                    // SQLiteException, the failed record is already gone and the method falls
                    // through to the debug log.
                    await _offlineTranRepo.DeleteWithChildren(failedTransactionWithDetails.OfflineTransaction);
                    return;
                }
            }
            catch (SQLiteException e)
            {
                App.LoggingService.Info("Database exception in GetFailedTransactions API : " + e.Message);
            }
            catch (Exception e)
            {
                App.LoggingService.Info("Exception in RemoveFailedTransactionWithDetails API :" + e.Message);
                throw e;
            }

            App.LoggingService.Debug("Failed to delete failed transaction : " + failedTransactionWithDetails.OfflineTransaction.transaction_type);
        }

        /// <summary>
        /// Counts the stored failed transactions, caches the number in _configuration, pushes it to
        /// the registered listener, and returns it.
        /// </summary>
        public async Task<int> GetFailedTransactionCount()
        {
            try
            {
                // On a SQLiteException the cached count is not updated and the method returns 0,
                // so callers cannot tell an error apart from an empty table.
                _configuration.FailedTransactionsCount = await _failedTransactionRepo.AsQueryable().CountAsync();
                if (_failedCountUpdateListener != null)
                {
                    // The listener is optional; without one the count is only stored and returned.
                    _failedCountUpdateListener.OnFailedCountUpdate(_configuration.FailedTransactionsCount);
                }
                return _configuration.FailedTransactionsCount;
            }
            catch (SQLiteException e)
            {
                App.LoggingService.Info("Database exception in GetFailedTransactions API : " + e.Message);
            }
            catch (Exception e)
            {
                App.LoggingService.Info("Exception in GetFailedTransactionCount API :" + e.Message);
                throw e;
            }

            return 0;
        }

        /// <summary>
        /// Sends a PUT only when IsConnectedToIntrenet reports a connection; offline, a network
        /// error (after the alert) and a database error all return false.
        /// </summary>
        public async Task<bool> PutAsync<T>(int id, T t) where T : new()
        {
            try
            {
                if (IsConnectedToIntrenet())
                {
                    RestClient<T> restClient = new RestClient<T>();
                    return await restClient.PutAsync(id, t);
                }
                else
                {
                    return false;
                }
            }
            catch (MPException e)
            {
                await ShowExceptionAlert(e);
            }
            catch (SQLiteException e)
            {
                App.LoggingService.Info("Database exception in GetRequisitionDetails API : " + e.Message);
            }
            catch (Exception e)
            {
                App.LoggingService.Info("Exception in GetRequisitionDetails API :" + e.Message);
                throw e;
            }

            return false;
        }

        /// <summary>
        /// Same connectivity gate as PutAsync, but without a try block, so any exception from the
        /// REST call goes straight to the caller.
        /// </summary>
        public async Task<bool> DeleteAsync<T>(int id, T t) where T : new()
        {
            if (IsConnectedToIntrenet())
            {
                RestClient<T> restClient = new RestClient<T>();
                return await restClient.DeleteAsync(id, t);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Persists the cached requisitions and then their lines, each step skipped on its own when
        /// its list is null.
        /// </summary>
        private async Task SaveRequisitionsInDB()
        {
            if (_userDatabase.Requisitions != null)
            {
                App.LoggingService.Debug("Saving All Requisitions");
                // Restart zeroes the shared stopwatch, so each logged elapsed time covers only
                // that one save.
                _dbStopWatch.Restart();
                await _requisitionRepo.SaveRequisitions(_userDatabase.Requisitions);
                _dbStopWatch.Stop();
                App.LoggingService.Debug(" ElapsedTime SaveRequisitions : " + _dbStopWatch.ElapsedMilliseconds);
            }

            if (_userDatabase.RequisitionLines != null)
            {
                App.LoggingService.Debug("Saving All RequisitionLines");
                _dbStopWatch.Restart();
                await _requisitionLineRepo.SaveLines(_userDatabase.RequisitionLines);
                _dbStopWatch.Stop();
                App.LoggingService.Debug(" ElapsedTime RequisitionLines : " + _dbStopWatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Clears the tables rebuilt by a delta sync. The three flags are independent and run in
        /// the order user, location, transactions. The user part clears only permissions and
        /// notifications, and the location part is handled by DeleteLocationLevelData.
        /// </summary>
        public async Task DeleteSyncDeltaData(bool deleteTransactions, bool deleteLocationData, bool deleteUserData)
        {
            try
            {
                if (deleteUserData)
                {
                    // DeleteAllFromTable receives the same argument on every call in this file.
                    await _permissionRepo.DeleteAllFromTable(1);
                    await _notificationRepo.DeleteAllFromTable(1);
                }
                if (deleteLocationData)
                {
                    await DeleteLocationLevelData();
                }
                if (deleteTransactions)
                {
                    // The transaction tables here are the same list that DeleteData clears,
                    // covering offline transactions with their references, bundles, lines and
                    // UDFs, transaction details, and failed transactions with their reasons.
                    await _offlineTranRepo.DeleteAllFromTable(1);
                    await _offlineReferenceRepo.DeleteAllFromTable(1);
                    await _offlineBundleRepo.DeleteAllFromTable(1);
                    await _offlineLineRepo.DeleteAllFromTable(1);
                    await _offlineUdfRepo.DeleteAllFromTable(1);
                    await _transactionDetailRepo.DeleteAllFromTable(1);
                    await _failedTransactionRepo.DeleteAllFromTable(1);
                    await _failedTranscationReasonRepository.DeleteAllFromTable(1);
                }
            }
            catch (SQLiteException e)
            {
                // A SQLiteException stops the remaining deletes and is only logged, so the tables
                // cleared before the failure stay empty and later ones keep their data.
                App.LoggingService.Info("Database exception in DeleteData API : " + e.Message);
            }
            catch (Exception e)
            {
                App.LoggingService.Info("Exception in DeleteData API :" + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Full wipe of whichever groups are flagged. Unlike DeleteSyncDeltaData, the user group
        /// also drops users, references, UDFs, companies, user lists and locations, and the
        /// location group names each item, inventory, supplier and requisition table directly.
        /// </summary>
        public async Task DeleteData(bool deleteTransactions, bool deleteLocationData, bool deleteUserData)
        {
            try
            {
                if (deleteUserData)
                {
                    await _userRepo.DeleteAllFromTable(1);
                    await _permissionRepo.DeleteAllFromTable(1);
                    await _notificationRepo.DeleteAllFromTable(1);
                    await _referenceRepo.DeleteAllFromTable(1);
                    await _udfRepo.DeleteAllFromTable(1);
                    await _companyRepo.DeleteAllFromTable(1);
                    await _userListRepo.DeleteAllFromTable(1);
                    await _locRepo.DeleteAllFromTable(1);
                }
                if (deleteLocationData)
                {
                    // Components, inventory, bundles, aliases, suppliers, bins, requisitions and
                    // requisition lines are cleared one table at a time, so a failure partway
                    // leaves the earlier tables empty.
                    await _componentItemRepo.DeleteAllFromTable(1);
                    await _inventoryRepo.DeleteAllFromTable(1);
                    await _bundleComponentRepo.DeleteAllFromTable(1);
                    await _itemAliasRepo.DeleteAllFromTable(1);
                    await _supplierRepo.DeleteAllFromTable(1);
                    await _inventoryBinRepo.DeleteAllFromTable(1);
                    await _requisitionRepo.DeleteAllFromTable(1);
                    await _requisitionLineRepo.DeleteAllFromTable(1);
                }
                if (deleteTransactions)
                {
                    await _offlineTranRepo.DeleteAllFromTable(1);
                    await _offlineReferenceRepo.DeleteAllFromTable(1);
                    await _offlineBundleRepo.DeleteAllFromTable(1);
                    await _offlineLineRepo.DeleteAllFromTable(1);
                    await _offlineUdfRepo.DeleteAllFromTable(1);
                    await _transactionDetailRepo.DeleteAllFromTable(1);
                    await _failedTransactionRepo.DeleteAllFromTable(1);
                    await _failedTranscationReasonRepository.DeleteAllFromTable(1);
                }
            }
            catch (SQLiteException e)
            {
                // As in DeleteSyncDeltaData, a database error is logged and ends the run without
                // throwing, while other exceptions are rethrown.
                App.LoggingService.Info("Database exception in DeleteData API : " + e.Message);
            }
            catch (Exception e)
            {
                App.LoggingService.Info("Exception in DeleteData API :" + e.Message);
                throw e;
            }
        }
    }
}
