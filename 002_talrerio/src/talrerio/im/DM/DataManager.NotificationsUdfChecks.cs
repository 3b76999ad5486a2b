/*
 * Holds local-database helpers and checks used across the app. It looks up, stores and deletes
 * offline and failed transactions, and reads and updates notification settings. It builds error
 * objects and gates actions on connectivity. It refreshes inventory bins and location lists in the
 * shared configuration, runs a fixed chain of background sync downloads after login, and flags
 * UDFs whose data type the app cannot handle. Several methods log exceptions through
 * App.LoggingService and return a default instead of throwing, while the notification methods
 * swallow only SQLiteException and rethrow everything else.
 */
using QuasaLio;
using QuasaLio.BusinessLayer.Entity.DeltaDBModels;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DAL;
using QuasaLio.Helpers;
using QuasaLio.Logger;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using talrerio.im.Controls;
using talrerio.im.DM;
using talrerio.im.Utility;
using talrerio.im.Entity;
using talrerio.im.Db_Entity;
using System.Net;
using talrerio.im.Helpers;
using QuasaLio.Sync.DAL;
using Item = talrerio.im.Entity.Item;
using finalDBModel = talrerio.im.Db_Entity;
using Location = QuasaLio.BusinessLayer.Entity.DeltaEntities.Location;
using Inventory = QuasaLio.BusinessLayer.Entity.DeltaEntities.Inventory;
using ItemAttachments = talrerio.im.Db_Entity.ItemAttachments;



namespace talrerio.im.DM
{
    public sealed partial class DataManager
    {
        #region Constructor
        /// <summary>
        /// Static slot for a shared DataManager instance; padlock is a private object available for
        /// locking around it.
        /// </summary>
        private static DataManager instance = null;
        private static readonly object padlock = new object();
        #endregion

        /// <summary>
        /// Returns true only when a failed-transaction row with this transaction_id exists. Any
        /// exception is logged and leaves the result false, so a database error looks the same as
        /// "not found".
        /// </summary>
        public async Task<bool> CheckTransactionExistInFailedTransaction(int transId)
        {
            bool isExist = false;
            try
            {
                // The repository returns null when no row matches, which the next line turns into
                // false.
                FailedTransaction transaction = await _failedTransactionRepo.Get(x => x.transaction_id.Equals(transId));
                isExist = transaction != null ? true : false;
            }
            catch (Exception ex)
            {
                App.LoggingService.Info($"{"Exception in Getting CheckTransactionExistInFailedTransaction"} {":"}{ex.Message}", null, 4319, "CheckTransactionExistInFailedTransaction");
            }
            return isExist;
        }
        /// <summary>
        /// Loads every detail row for the transaction together with its child rows. On an exception
        /// the error is logged and null is returned, so callers must handle null as well as an
        /// empty list.
        /// </summary>
        public async Task<List<TransactionDetail>> GetTransactionDetail(int transactionId)
        {
            List<TransactionDetail> transactionDetails = null;
            try
            {
                transactionDetails = await _transactionDetailRepo.GetAllWithChildren(x => x.transaction_id.Equals(transactionId));
            }
            catch (Exception ex)
            {
                App.LoggingService.Info($"{"Exception in Getting GetTransactionDetail"} {":"}{ex.Message}", null, 4334, "GetTransactionDetail");
            }
            return transactionDetails;
        }
        /// <summary>
        /// Deletes the offline transaction and its child rows. Failures are only logged, so the
        /// caller cannot tell whether the delete happened.
        /// </summary>
        public async Task DeleteTransactionWithChild(OfflineTransaction transaction)
        {
            try
            {
                await _offlineTranRepo.DeleteWithChildren(transaction);
            }
            catch (Exception ex)
            {
                App.LoggingService.Info($"{"Exception in Getting DeleteTransactionWithChild"} {":"}{ex.Message}", null, 4348, "DeleteTransactionWithChild");
            }
        }
        public async Task InsertFailedTransaction(FailedTransaction failedTransaction)
        {
            try
            {
                await _failedTransactionRepo.SaveOfflineFailedTransactionWithChildren(failedTransaction);
                // Recounts failed transactions after the save. This runs only if the save did not
                // throw.
                await GetFailedTransactionCount();
            }
            catch (Exception ex)
            {
                App.LoggingService.Info($"{"Exception in Getting InsertFailedTransaction"} {":"}{ex.Message}", null, 4361, "InsertFailedTransaction");
            }
        }

        /// <summary>
        /// Creates the ResponseMessage first so its Error can be set directly. All other response
        /// fields keep their defaults.
        /// </summary>
        public ResponseDetails GetCustomError(string message, string code)
        {
            ResponseDetails result = new ResponseDetails
            {
                ResponseMessage = new ResponseMessage()
            };
            Error err = new Error { _ErrorCode = code, _ErrorMsg = message };
            result.ResponseMessage.Error = err;
            return result;
        }

        /// <summary>
        /// Code is required; title and message fall back to a generic "Error" and "Something went
        /// wrong" text when omitted.
        /// </summary>
        public static MPError GetMPError(string code, string title = "Error", string message = "Something went wrong. Please try again later")
        {
            return new MPError()
            {
                _ErrorCode = code,
                _ErrorMsg = message,
                ErrorTitle = title
            };
        }

        /// <summary>
        /// Logs the exception and hides the global loader before awaiting the alert, so the spinner
        /// does not stay over the dialog. Every MPException is shown under the NetworkError title.
        /// </summary>
        public static async Task ShowExceptionAlert(MPException exception)
        {
            App.LoggingService.Info("Handel Exception : " + exception.Message, null, 4394, "ShowExceptionAlert");
            AppLoaderViewModel.Instance.LoaderVisibility = false;
            await CustomAlertManager.Instance.DisplayAlert(AppResources.NetworkError, exception.Message, AppResources.OkButtonTitle);
        }

        /// <summary>
        /// While connected this always returns (null, true). While offline, firstTime yields a
        /// CONNECTIVITY_ERROR "login failed" error and notFirstTime yields a NO_INTERNET warning,
        /// both with isValid false. Every other state falls through to (null, true), so it is
        /// allowed offline.
        /// </summary>
        public (MPError error, bool isValid) CheckStateWithConnection(UserLoginState state)
        {
            if (!IsConnectedToIntrenet())
            {
                switch (state)
                {
                    case UserLoginState.firstTime:
                        var result = GetMPError(ErrorCode.CONNECTIVITY_ERROR.ToString(), AppResources.LoginFailed, "Data cannot be downloaded in offline mode please login again.");
                        return (result, false);
                    case UserLoginState.notFirstTime:
                        var res = GetMPError(ErrorCode.NO_INTERNET.ToString(), "Warning", "You are in offline mode. Do you want to continue with previous company/location");
                        return (res, false);
                    case UserLoginState.loggedOut:
                        break;
                    case UserLoginState.shiftStart:
                        break;
                    case UserLoginState.signout:
                        break;
                    default:
                        break;
                }
            }
            return (null, true);
        }
        /// <summary>
        /// On a SQLiteException this logs and returns null. Any other exception is logged and
        /// rethrown to the caller.
        /// </summary>
        public async Task<Notification> GetNotification(string notificationName)
        {
            try
            {
                return await _notificationRepo.Get(notificationName);
            }
            catch (SQLiteException ex)
            {
                App.LoggingService.Info("Database exception in GetNotificationValue API : " + ex.Message, null, 4419, "GetNotification");
                return null;
            }
            catch (Exception ex)
            {
                App.LoggingService.Info($"{"Exception in GetNotificationValue API"} {":"}{ex.Message}", null, 4420, "GetNotification");
                throw ex;
            }
        }
        public async Task UpdateNotificationValue(string notificationName, bool newValue)
        {
            try
            {
                // Writes the new value first, then calls _utility.UpdateNotifications so it sees
                // the stored value. A SQLiteException in either call is swallowed, so no error
                // reaches the caller.
                await _notificationRepo.UpdateNotificationValue(notificationName, newValue);
                await _utility.UpdateNotifications();
            }
            catch (SQLiteException ex)
            {
                App.LoggingService.Info("Database exception in GetNotificationValue API : " + ex.Message, null, 4430, "UpdateNotificationValue");
            }
            catch (Exception ex)
            {
                App.LoggingService.Info($"{"Exception in GetNotificationValue API"} {":"}{ex.Message}", null, 4431, "UpdateNotificationValue");
                throw ex;
            }
        }
        /// <summary>
        /// Same pattern as GetNotification: null on a database error, rethrow on anything else.
        /// </summary>
        public async Task<List<Notification>> GetAllNotifications()
        {
            try
            {
                return await _notificationRepo.Get();
            }
            catch (SQLiteException ex)
            {
                App.LoggingService.Info("Database exception in GetAllNotifications API : " + ex.Message, null, 4440, "GetAllNotifications");
                return null;
            }
            catch (Exception ex)
            {
                App.LoggingService.Info($"{"Exception in GetAllNotifications API"} {":"}{ex.Message}", null, 4441, "GetAllNotifications");
                throw ex;
            }
        }

        public async Task<List<ItemAttachments>> GetItemAttachments(string item_name)
        {
            // Matches item_name exactly. There is no try/catch here, so repository errors
            // propagate to the caller.
            return await Instance._itemAttachmentsRepo.GetAllWithChildren(x => x.item_name.Equals(item_name));
        }

        /// <summary>
        /// Replaces SelectedInventoryBins with bins re-read from the local repository and converted
        /// to the SAL shape. qoh is not stored anywhere; together with reqType it only picks the
        /// item filter. For example, ITEM_SEARCH with qoh 5 passes null, while ITEM_SEARCH with qoh
        /// 0 or any other reqType passes ItemID.
        /// </summary>
        public async Task UpdateItemQOHInLocalDB(string ItemID, int qoh, string reqType)
        {
            ConfigurationManager.Instance.Configuration.SelectedInventoryBins = await _dAL2SALConverterDelta.DAL2SALInventoryBins(
                await LocationRepository.GetInventoryBins(
                    ConfigurationManager.Instance.Configuration.DefaultLocation,
                    ConfigurationManager.Instance.Configuration.CurrentCompany,
                    reqType == Constants.ITEM_SEARCH && qoh != 0 ? null : ItemID
                )
            );
        }
        public async Task RevertItemQOHInLocalDB(Guid ItemID, int qoh, string reqType)
        {
            // Same refresh as UpdateItemQOHInLocalDB, taking a Guid that is converted to its
            // string form for the item filter.
            ConfigurationManager.Instance.Configuration.SelectedInventoryBins = await _dAL2SALConverterDelta.DAL2SALInventoryBins(await LocationRepository.GetInventoryBins(ConfigurationManager.Instance.Configuration.DefaultLocation, ConfigurationManager.Instance.Configuration.CurrentCompany, (reqType == Constants.ITEM_SEARCH && qoh != 0) ? null : ItemID.ToString()));
        }
        public async Task SaveRequistionLines(string reqNum, string reqType, Lines lines, string reqId)
        {
            // Supplemental restock lines are stored under the restock requisition type; every
            // other type is saved as passed. UpdateLine writes each line's open quantity and
            // completes the requisition once nothing is left open.
            await UpdateLine(reqId, reqType == talrerio.im.Utility.Constants.SUPPLEMENTAL_RESTOCK ? Constants.RESTOCK_REQ : reqType, lines);
        }
        /// <summary>
        /// Returns true when the configured UDF list for the given transaction type holds at least
        /// one UDF whose data type is not supported. A type with no branch below, null details or a
        /// null UDF list all give false. Receive here always uses the transfer-receive UDFs;
        /// receive by requisition type is handled by checkForUnsupportedUDFForReceive.
        /// </summary>
        public bool checkForUnsupportedUDF(TransactionType transactionTypes)
        {
            Configuration configuration = ConfigurationManager.Instance.Configuration;
            // Entries are lowercase, and each _DataType is lowercased before lookup, so the check
            // ignores case. For example, "Date" becomes "date", which is not listed, so the method
            // returns true.
            List<String> supportdUdfDataType = new List<String> { "multiselect", "integer", "number", "string" };
            IEnumerable<UDF> ConditionalUdfList = new List<UDF>();
            if (transactionTypes == TransactionType.Issue)
            {
                if (configuration.IssueUdfDetails != null && configuration.IssueUdfDetails.UDF != null)
                {
                    ConditionalUdfList = configuration.IssueUdfDetails.UDF.Where(x =>
                    {
                        return !supportdUdfDataType.Contains(x._DataType.ToLower());
                    }).ToList();

                }
            }
            else if (transactionTypes == TransactionType.Return)
            {
                if (configuration.ReturnUdfDetails != null && configuration.ReturnUdfDetails.UDF != null)
                {
                    ConditionalUdfList = configuration.ReturnUdfDetails.UDF.Where(x =>
                    {
                        return !supportdUdfDataType.Contains(x._DataType.ToLower());
                    }).ToList();

                }
            }
            else if (transactionTypes == TransactionType.Destock)
            {
                if (configuration.DestockUdfDetails != null && configuration.DestockUdfDetails.UDF != null)
                {
                    ConditionalUdfList = configuration.DestockUdfDetails.UDF.Where(x =>
                    {
                        return !supportdUdfDataType.Contains(x._DataType.ToLower());
                    }).ToList();

                }
            }
            else if (transactionTypes == TransactionType.SupplementalRestock)
            {
                if (configuration.SupplementalRestockUdfDetails != null && configuration.SupplementalRestockUdfDetails.UDF != null)
                {
                    ConditionalUdfList = configuration.SupplementalRestockUdfDetails.UDF.Where(x =>
                    {
                        return !supportdUdfDataType.Contains(x._DataType.ToLower());
                    }).ToList();

                }
            }
            else if (transactionTypes == TransactionType.CycleCount)
            {
                if (configuration.CycleCountUdfDetails != null && configuration.CycleCountUdfDetails.UDF != null)
                {
                    ConditionalUdfList = configuration.CycleCountUdfDetails.UDF.Where(x =>
                    {
                        return !supportdUdfDataType.Contains(x._DataType.ToLower());
                    }).ToList();

                }
            }
            else if (transactionTypes == TransactionType.Receive)
            {
                if (configuration.TransferRecieveUdfDetails != null && configuration.TransferRecieveUdfDetails.UDF != null)
                {
                    ConditionalUdfList = configuration.TransferRecieveUdfDetails.UDF.Where(x =>
                    {
                        return !supportdUdfDataType.Contains(x._DataType.ToLower());
                    }).ToList();

                }
            }
            else if (transactionTypes == TransactionType.OutboundTransfer)
            {
                if (configuration.TransferUdfDetails != null && configuration.TransferUdfDetails.UDF != null)
                {
                    ConditionalUdfList = configuration.TransferUdfDetails.UDF.Where(x =>
                    {
                        return !supportdUdfDataType.Contains(x._DataType.ToLower());
                    }).ToList();

                }
            }
            else if (transactionTypes == TransactionType.CreateTransfer)
            {
                if (configuration.CreateTransferUdfDetails != null && configuration.CreateTransferUdfDetails.UDF != null)
                {
                    ConditionalUdfList = configuration.CreateTransferUdfDetails.UDF.Where(x =>
                    {
                        return !supportdUdfDataType.Contains(x._DataType.ToLower());
                    }).ToList();

                }
            }
            // Any single unsupported UDF is enough to return true.
            return ConditionalUdfList.Count() > 0 ? true : false;
        }

        /// <summary>
        /// Only Receive is examined; any other transaction type returns false. RESTOCK_REQ
        /// requisitions are checked against the restock-receive UDFs, and every other requisition
        /// type against the transfer-receive UDFs, using the same four supported types.
        /// </summary>
        public bool checkForUnsupportedUDFForReceive(TransactionType transactionTypes, string _RequisitionType)
        {
            Configuration configuration = ConfigurationManager.Instance.Configuration;
            List<String> supportdUdfDataType = new List<String> { "multiselect", "integer", "number", "string" };
            IEnumerable<UDF> ConditionalUdfList = new List<UDF>();
            if (transactionTypes == TransactionType.Receive)
            {
                if (_RequisitionType == Constants.RESTOCK_REQ)
                    {
                        if (configuration.RestockRecieveUdfDetails != null && configuration.RestockRecieveUdfDetails.UDF != null)
                        {
                            ConditionalUdfList = configuration.RestockRecieveUdfDetails.UDF.Where(x =>
                            {
                                return !supportdUdfDataType.Contains(x._DataType.ToLower());
                            }).ToList();

                        }
                    }
                else
                    {
                        if (configuration.TransferRecieveUdfDetails != null && configuration.TransferRecieveUdfDetails.UDF != null)
                        {
                            ConditionalUdfList = configuration.TransferRecieveUdfDetails.UDF.Where(x =>
                            {
                                return !supportdUdfDataType.Contains(x._DataType.ToLower());
                            }).ToList();

                        }
                    }
            }
            
            return ConditionalUdfList.Count() > 0 ? true : false;
        }

        /// <summary>
        /// Order matters here. Companies are saved first, then all locations are read once and
        /// saved, and that same list is filtered for the synced subset. newInvLocIDs is copied from
        /// the manager's configuration before _configuration.InvLocIDs is split.
        /// </summary>
        public async Task SaveDataInConfigurationsFromDb()
        {
            await BackgroundSyncService.Instance.SaveCompaniesInConfigurations();
            List<Location> locationsInDb = await Instance.LocationRepository.Get();
            await BackgroundSyncService.Instance.SaveLocationsInConfigurations(locationsInDb);
            _configuration.newInvLocIDs = ConfigurationManager.Instance.Configuration.InvLocIDs;
            // Split on a non-null string always yields at least one element, so the check below
            // only skips a null InvLocIDs. IDs are compared as plain strings without trimming, so
            // "3,7" matches IDs 3 and 7, but "3, 7" matches only 3.
            string[] syncedLocationsIDs = _configuration.InvLocIDs?.Split(',');
            if (syncedLocationsIDs != null && syncedLocationsIDs.Count() > 0)
            {
                var synclocationsInDb = locationsInDb.Where(x => syncedLocationsIDs.Contains(Convert.ToString(x.ID))).ToList();
                var syncedLocationEntity = await Instance._dAL2SALConverterDelta?.DAL2SALLocs(synclocationsInDb);
                _configuration.SyncedLocationList = syncedLocationEntity?.Loc;
                // The synced list minus the location whose mnemonic equals DefaultLocation. For
                // example, synced A, B and C with default B gives A and C.
                _configuration.OtherLocationList = syncedLocationEntity.Loc.Where(x => x._Mnemonic != _configuration.DefaultLocation).ToList();
            }

        }

        /// <summary>
        /// Maps repository locations for the company onto Loc objects. ID.Value requires every
        /// returned location to have an ID, or the nullable access throws.
        /// </summary>
        public async Task<List<Loc>> GetLocations(string CompanyMnemonic)
        {
            var locations = await Instance.LocationRepository.GetLocations(CompanyMnemonic);
            return locations.Select(x => new Loc()
            {
                ID = x.ID.Value,
                _Mnemonic = x.Mnemonic,
                _Type = x.Type,
                _Name = x.Name,
                _CompanyMnemonic = x.CompanyMnemonic
            }).ToList();
        }

        /// <summary>
        /// Runs the downloads one after another, each awaited before the next starts. Companies
        /// come first, scoped by ParentCompanyId, then inventory locations by CompanyID, then
        /// items, kits, references, suppliers, requisitions with their lines, users and finally
        /// UDFs.
        /// </summary>
        public async Task AutoSyncPostLogin()
        {
            await BackgroundSyncService.Instance?.GetCompanies(true, _configuration.ParentCompanyId, false);
            await BackgroundSyncService.Instance?.GetInventoryLocations(true, _configuration.CompanyID, true);
            await BackgroundSyncService.Instance?.GetItemInventory();
            await BackgroundSyncService.Instance?.GetItemInventoryBins();
            await BackgroundSyncService.Instance?.GetComponentItems();
            await BackgroundSyncService.Instance?.GetItemAttachments();
            await BackgroundSyncService.Instance?.GetItemAliases();
            await BackgroundSyncService.Instance?.GetKits();
            await BackgroundSyncService.Instance?.GetKitAttachments();
            await BackgroundSyncService.Instance?.GetKitComponents();
            await BackgroundSyncService.Instance?.GetKitInventories();
            await BackgroundSyncService.Instance?.GetReferences();
            await BackgroundSyncService.Instance?.GetSuppliers();
            await BackgroundSyncService.Instance?.GetReferenceValues();
            await BackgroundSyncService.Instance?.GetRestockRequistions();
            await BackgroundSyncService.Instance?.GetRestockRequistionLines();
            await BackgroundSyncService.Instance?.GetTransferRequistions();
            await BackgroundSyncService.Instance?.GetTransferRequistionLines();
            await BackgroundSyncService.Instance?.GetUsers();
            await BackgroundSyncService.Instance?.GetUdfs();
        }

        /// <summary>
        /// Requests catalog details for this one item with GetBinInfo false, so no bin data is
        /// asked for. On an OK status with a non-null Items body, the first returned item's
        /// Suppliers are copied onto the passed item, and that same object is returned. Otherwise
        /// null is returned.
        /// </summary>
        public async Task<Item> GetCatalogInfo(Item item)
        {
            var catlogRequestItem = new CatlogRequestItem()
            {
                Id = item._Id,
                CompanyMnemonic = item._CompanyMnemonic,
                GetBinInfo = false
            };

            var iteminfoResponse = await Instance.GetCatalogDetails(_configuration.CurrentCompany, _configuration.Token, _configuration.AppEndPoint, new List<CatlogRequestItem>() { catlogRequestItem });
            // Success is judged by comparing the status text with the string "OK" produced by
            // HttpStatusCode.OK.ToString().
            if (iteminfoResponse != null && iteminfoResponse.ResponseMessage.Status._Text.Equals(System.Net.HttpStatusCode.OK.ToString()) && iteminfoResponse.ResponseMessage.Body.Items != null)
            {
                App.LoggingService.Debug("Catalog info recived successfully");
                // If the body contains no Item entries, Suppliers is set to null rather than left
                // unchanged.
                item.Suppliers = iteminfoResponse?.ResponseMessage?.Body?.Items?.Item?.FirstOrDefault()?.Suppliers;

                return item;
            }

            return null;
        }

        /// <summary>
        /// Passes the query straight to the inventory repository and returns its result unchanged.
        /// </summary>
        public async Task<List<Inventory>> GetInventories(string query)
        {
            var receiveRequisitionModels = await InventoryRepository.GetInventories(query);
            return receiveRequisitionModels;
        }
    }
}
