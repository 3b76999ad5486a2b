/*
 * Turns pending transfer, restock and replenish requests into OfflineTransaction records saved
 * through _offlineTranRepo, and answers with a locally built 200 response. It also reloads a
 * location's data from the server, clears user-, company- and location-level tables, and refills
 * company and location tables from the collections held in _userDatabase. It also reads stored
 * permissions, offline transactions and failed transactions. Most methods share one error pattern:
 * a SQLiteException is logged and turned into a failure value, while any other exception is logged
 * and thrown on.
 */
using QuasaLio.Logger;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuasaLio;
using talrerio.im.Db_Entity;
using talrerio.im.Entity;
using talrerio.im.Helpers;
using talrerio.im.Utility;
using System.Collections;
using QuasaLio.Helpers;
using QuasaLio.DAL;
using Xamarin.Forms;
using QuasaLio.Extensions;
using System.Net;
using System.Runtime.CompilerServices;

namespace talrerio.im.DM
{
    public sealed partial class DataManager
    {
        /// <summary>
        /// Save Receive into offline
        /// </summary>
        /// <returns>The receive.</returns>
        /// <param name="Invs">Inventories.</param>
        /// <param name="transactionType">Transaction type.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        private async Task<ResponseDetails> OfflineRecieve<T>(List<T> Invs, TransactionType transactionType, string ReqType)
        {
            // Builds one OfflineTransaction whose type comes from transactionType and whose
            // location is Settings.CurrentLocationID, adds one TransactionDetail per request in
            // Invs, and saves it with its children in one repository call. Invs is handled as
            // transfer requests when it is a List<PostTransferReq>, and otherwise each element is
            // cast to PostRestockReq, so a list of any other type fails the cast, is logged by the
            // general catch and is rethrown. ReqType is copied unchanged into every detail.
            ResponseDetails resp = null;
            try
            {
                OfflineTransaction offlineTransaction = new OfflineTransaction();
                var transactionDetails = new List<TransactionDetail>();
                offlineTransaction.transaction_type = transactionType.ToString();
                offlineTransaction.LocationID = Settings.CurrentLocationID;

                // Transfer requests build one TransactionDetail per request in the list, each with
                // its own header, lines and req_type.
                if (Invs is List<PostTransferReq>)
                {
                    foreach (PostTransferReq list in Invs.Cast<PostTransferReq>().ToList())
                    {
                        var transaction = new TransactionDetail();
                        var offlineLineList = new List<OfflineLine>();

                        transaction.req_num = list._ReqNum;
                        transaction.loc_mnemonic = list._LocMnemonic;
                        transaction.note = list._Note;
                        transaction.user_name = list._UserName;
                        // Lines and Lines.Line are read without a null check, so a request without
                        // them throws and reaches the general catch. Quantities and the line
                        // number go through _utility.ConvertInt, while the ids are copied as they
                        // are.
                        foreach (PostLine item in list.Lines.Line)
                        {
                            OfflineLine offlineItem = new OfflineLine
                            {
                                qty = _utility.ConvertInt(item._Qty),
                                openQty = _utility.ConvertInt(item._OpenQty),
                                id = item._Id,
                                lineID = item._LineId,
                                line_num = _utility.ConvertInt(item._LineNum)
                            };
                            offlineLineList.Add(offlineItem);
                        }

                        var UdfList = new List<OfflineUdf>();
                        if (list.Udfs != null && list.Udfs.Udf.Any())
                        {
                            foreach (TransferUDF item in list.Udfs.Udf)
                            {
                                OfflineUdf offlineItem = new OfflineUdf
                                {
                                    name = item._Name,
                                    value = item._Value
                                };
                                UdfList.Add(offlineItem);
                            }
                            // udfs is set only when the request has at least one UDF.
                            transaction.udfs = UdfList;
                        }
                        transaction.offline_Lines = offlineLineList;
                        transaction.req_type = ReqType;
                        transactionDetails.Add(transaction);
                    }
                }
                else
                {
                    // Invs is viewed as a plain IEnumerable and each element is cast to
                    // PostRestockReq. ToList performs all the casts at once, so a wrong element
                    // type throws InvalidCastException here, before anything is saved.
                    var defaultResponse = ((IEnumerable)Invs).Cast<PostRestockReq>().ToList();
                    foreach (var restockReq in defaultResponse)
                    {
                        // A new detail is created for each restock request and filled from that
                        // request only. So N requests give N details.
                        var transaction = new TransactionDetail();
                        // The single-element array makes this inner loop run exactly once, with
                        // list bound to restockReq. Unlike the transfer branch, req_type is set
                        // before the lines are built, which does not change the saved result.
                        foreach (var list in new[] { restockReq })
                        {

                            var offlineLineList = new List<OfflineLine>();

                            transaction.req_num = list._ReqNum;
                            transaction.loc_mnemonic = list._LocMnemonic;
                            transaction.note = list._Note;
                            transaction.user_name = list._UserName;
                            transaction.req_type = ReqType;
                            foreach (PostLine item in list.Lines.Line)
                            {
                                OfflineLine offlineItem = new OfflineLine
                                {
                                    qty = _utility.ConvertInt(item._Qty),
                                    openQty = _utility.ConvertInt(item._OpenQty),
                                    id = item._Id,
                                    lineID = item._LineId,
                                    line_num = _utility.ConvertInt(item._LineNum)
                                };
                                offlineLineList.Add(offlineItem);
                            }

                            var UdfList = new List<OfflineUdf>();
                            if (list.Udfs != null && list.Udfs.Udf.Any())
                            {
                                foreach (TransferUDF item in list.Udfs.Udf)
                                {
                                    OfflineUdf offlineItem = new OfflineUdf
                                    {
                                        name = item._Name,
                                        value = item._Value
                                    };
                                    UdfList.Add(offlineItem);
                                }
                                transaction.udfs = UdfList;
                            }
                            transaction.offline_Lines = offlineLineList;
                        }
                        transactionDetails.Add(transaction);
                    }
                }
                // Details are attached only after every request has been converted, so a failure
                // while building any one of them stops before the save and nothing is written.
                offlineTransaction.transactionDetail = transactionDetails;
                // The header and all its details, lines and UDFs are handed over together. A
                // SQLite failure here is caught below and returned as an error response rather
                // than thrown.
                await _offlineTranRepo.SaveOfflineTransactionsWithChildren(offlineTransaction);
                // The success response is made locally with no server call: _Code is "200" from
                // (int)HttpStatusCode.OK, _Text is "OK" from the enum name, and Body is set to
                // null because there is no server payload.
                resp = _utility.GetEmptyResponse();
                resp.ResponseMessage.Status._Code = ((int)HttpStatusCode.OK).ToString();
                resp.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                resp.ResponseMessage.Body = null;
                return resp;

            }
            catch (SQLiteException ex)
            {
                App.LoggingService.Info("Database exception in OfflineRecieve API : " + ex.Message);
                // Database errors are returned, not thrown, as a custom error carrying the
                // exception message and code "1100", so the caller gets a ResponseDetails in both
                // the success and the SQLite failure case.
                resp = GetCustomError(ex.Message, 1100.ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in OfflineRecieve API :" + ex.Message);
                // Any other exception is logged and passed on to the caller, so only SQLite
                // failures are converted into a response.
                throw ex;
            }
            // Only the SQLiteException path reaches this return; the success path returns inside
            // the try.
            return resp;
        }

        /// <summary>
        /// Save replenish into offline
        /// </summary>
        /// <returns>The replenish.</returns>
        /// <param name="replenishInventory">Replenish inventory.</param>
        /// <param name="transactionType">Transaction type.</param>
        /// <param name="isBatch">If set to <c>true</c> is batch.</param>
        private async Task<ResponseDetails> OfflineReplenish(ReplenishInventory replenishInventory, TransactionType transactionType, bool isBatch = false)
        {
            // Saves a replenish as one OfflineTransaction with exactly one TransactionDetail that
            // holds every replenish line, marked with isBatch and the current location. Unlike
            // OfflineRecieve, no req_num or req_type is set, and due_date is stamped with the
            // current transaction time from _utility rather than taken from the request.
            ResponseDetails resp = null;
            try
            {
                OfflineTransaction offlineTransaction = new OfflineTransaction();
                var transactionDetails = new List<TransactionDetail>();
                offlineTransaction.transaction_type = transactionType.ToString();
                offlineTransaction.is_batch = isBatch;
                offlineTransaction.LocationID = Settings.CurrentLocationID;
                // Offline Lines
                var offlineLineList = new List<OfflineLine>();
                TransactionDetail transactionDetail = new TransactionDetail
                {
                    loc_mnemonic = replenishInventory._LocMnemonic,
                    due_date = _utility.GetCurrentTransDateTime(),
                    note = replenishInventory._Note,
                };
                // Lines.Line is iterated without a null check. Each line keeps currency, unit
                // price and both item ids, with quantity and line number passed through
                // ConvertInt.
                foreach (ReplenishLine line in replenishInventory.Lines.Line)
                {
                    OfflineLine offlineItem = new OfflineLine
                    {
                        currency = line._Currency,
                        unit_price = line._UnitPrice,
                        supplier_item_id = line._SupplierItemId,
                        buyer_item_id = line._BuyerItemId,
                        line_num = _utility.ConvertInt(line._LineNum),
                        qty = _utility.ConvertInt(line._Qty),
                    };

                    // NOTE : To make alias search work in history screen this parameter used This parameter is added in Collection List screen.
                    if (string.IsNullOrWhiteSpace(transactionDetail.item_name))
                    {
                        // Only the first line whose _BuyerItemId is not blank fills item_name, and
                        // later lines leave it alone. Example: lines with buyer ids "", "A", "B"
                        // give item_name "A". The first line sets it to blank, so the check still
                        // passes on the second line, and the third line is skipped.
                        transactionDetail.item_name = line._BuyerItemId;
                    }

                    offlineLineList.Add(offlineItem);
                }

                transactionDetail.offline_Lines = offlineLineList;
                // A single detail is added whatever the line count. With zero lines it is still
                // saved, with an empty offline_Lines list and item_name left unset by this method.
                transactionDetails.Add(transactionDetail);

                offlineTransaction.transactionDetail = transactionDetails;
                await _offlineTranRepo.SaveOfflineTransactionsWithChildren(offlineTransaction);
                resp = _utility.GetEmptyResponse();
                resp.ResponseMessage.Status._Code = ((int)HttpStatusCode.OK).ToString();
                resp.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                resp.ResponseMessage.Body = null;
                return resp;

            }
            catch (SQLiteException ex)
            {
                App.LoggingService.Info("Database exception in OfflineReplenish API : " + ex.Message);
                // Same handling as OfflineRecieve: SQLite failures become a "1100" custom error
                // response, and anything else is logged and rethrown.
                resp = GetCustomError(ex.Message, 1100.ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in OfflineReplenish API :" + ex.Message);
                throw ex;
            }
            return resp;
        }

        /// <summary>
        /// Loads data for the configured default location in sequence. It fetches inventory first.
        /// Only when IsConnectedToIntrenet() returns false does it then fetch catalog, item aliases
        /// and item info. Requisitions come last. It returns an MPError only from the state checks
        /// and the two inventory checks. Every other outcome returns null, including success, a
        /// missing default location and the later fetch failures. The MPLoader message is changed
        /// between steps.
        /// </summary>
        public async Task<MPError> LoadDataAfterLocationChange(UserLoginState state = UserLoginState.notFirstTime, Configuration configuration = null)
        {
            // A passed configuration is used as is; otherwise the Clone() result of the shared
            // configuration is taken once, and every step below reads company, token, endpoint and
            // default location from it.
            var _configuration = configuration ?? ConfigurationManager.Instance.Configuration.Clone();

            // CheckStateWithConnection returns a pair: when Item2 is false the load stops and
            // Item1 is returned as the error. The call is made a second time to get that return
            // value, and the same gate is repeated before each later network step.
            if (!CheckStateWithConnection(state).Item2) return CheckStateWithConnection(state).Item1;
            if (string.IsNullOrWhiteSpace(_configuration.DefaultLocation))
                return null; // this will happen is the user doesnt have a default location

            MPLoader.ShowLoader(AppResources.GettingInventoriesText);
            var responseInv = await GetInventoryDetails(
                _configuration.CurrentCompany,
                _configuration.Token,
                _configuration.AppEndPoint,
                _configuration.DefaultLocation);

            // A null response, or one carrying an Error, ends the load. MPValidation.SkipErrorCode
            // chooses between code "1000" and code "1206" for the returned MPError, and both codes
            // carry the same generic message.
            if (responseInv == null || responseInv.ResponseMessage.Error != null)
            {
                App.LoggingService.Debug("Failed to get inventory");
                if (MPValidation.SkipErrorCode(responseInv))
                    return GetMPError(1000.ToString(), "Error", "Something went wrong. Please try again later");
                return GetMPError(1206.ToString(), "Error", "Something went wrong. Please try again later");
            }
            // An empty result is judged differently for each connection state: when connected, the
            // body must contain InventoryLocation, and when not connected, it must contain Items.
            // Either one missing gives the "No Inventory Available" error, unless SkipErrorCode
            // selects the generic "1000" one.
            if ((IsConnectedToIntrenet() && responseInv.ResponseMessage?.Body?.InventoryLocation == null)
                || (!IsConnectedToIntrenet() && responseInv.ResponseMessage.Body?.Items == null))
            {
                App.LoggingService.Debug("No inventory in current location");
                if (MPValidation.SkipErrorCode(responseInv))
                    return GetMPError(1000.ToString(), "Error", "Something went wrong. Please try again later");
                return GetMPError(1206.ToString(), "No Inventory Available", "No Inventory records exist in the selected location.Please select a valid location.");
            }

            if (!IsConnectedToIntrenet())
            {
                // resp keeps the inventory Items, so the item ids stay available after responseInv
                // is reassigned by the catalog call below.
                var resp = responseInv.ResponseMessage.Body.Items;
                // reqItemList pairs each item's id with its company mnemonic for the alias
                // request. catalogItemList reuses those pairs with GetBinInfo false for the
                // catalog request. Both keep one entry per item, duplicates included.
                var reqItemList = resp.Item.Select(s => new RequestItem
                {
                    Id = s._Id,
                    CompanyMnemonic = s._CompanyMnemonic,
                })
                .ToList();
                var catalogItemList = reqItemList.Select(s => new CatlogRequestItem
                {
                    Id = s.Id,
                    CompanyMnemonic = s.CompanyMnemonic,
                    GetBinInfo = false
                })
                .ToList();

                // itemInfoList is a deferred query: its Select and Distinct run only at the ToList
                // call inside the item info request. Each entry asks for bin info.
                var itemInfoList = resp.Item.Select(s => new ItemInfoRequestItem
                {
                    Id = s._Id,
                    GetBinInfo = true
                }).Distinct();
                MPLoader.ShowLoader(AppResources.GettingCatalogText);

                if (!CheckStateWithConnection(state).Item2) return CheckStateWithConnection(state).Item1;

                responseInv = await GetCatalogDetails(
                    _configuration.CurrentCompany,
                    _configuration.Token,
                    _configuration.AppEndPoint,
                    catalogItemList,
                    false // false so that we get complete dump of catalog so that it can be retrieved later in offline

                );

                // A catalog failure logs the serialized response and ends the load with null, so
                // the alias, item info and requisition steps are skipped.
                if (responseInv == null || responseInv.ResponseMessage.Error != null)
                {
                    App.LoggingService.Debug("Failed to get catalog");
                    App.LoggingService.Debug("Response : " + JsonConvert.SerializeObject(responseInv));

                    return null;
                }

                if (!CheckStateWithConnection(state).Item2) return CheckStateWithConnection(state).Item1;

                responseInv = await GetItemAliasDetails(
                    _configuration.CurrentCompany,
                    _configuration.Token,
                    _configuration.AppEndPoint,
                    reqItemList
                );

                // An alias failure is only logged; the load still moves on to item info.
                if (responseInv == null || responseInv.ResponseMessage.Error != null)
                    App.LoggingService.Debug("Failed to get item alias");


                MPLoader.ShowLoader(AppResources.GettingInventoriesText);
                if (!CheckStateWithConnection(state).Item2) return CheckStateWithConnection(state).Item1;
                // Item info is requested for the default location with the two trailing flags set
                // to false. A failure ends the load with null and skips requisitions.
                responseInv = await GetItemInfoDetails(
                    _configuration.CurrentCompany,
                    _configuration.Token,
                    _configuration.AppEndPoint,
                    itemInfoList.ToList(),
                   _configuration.DefaultLocation,
                    false,
                    false
                );
                if (responseInv == null || responseInv.ResponseMessage.Error != null)
                {
                    App.LoggingService.Debug("Failed to get item info");
                    App.LoggingService.Debug("Response : " + JsonConvert.SerializeObject(responseInv));
                    return null;
                }

            }
            MPLoader.ShowLoader(AppResources.GettingRequisitions);

            if (!CheckStateWithConnection(state).Item2) return CheckStateWithConnection(state).Item1;

            // Requisitions are fetched in both connection states, after the offline-only steps
            // when those ran.
            responseInv = await GetRequisitionDetails(
                _configuration.CurrentCompany,
                _configuration.Token,
                _configuration.AppEndPoint,
                _configuration.DefaultLocation,
                Utility.Constants.ALL_REQ,
                null, // show all lists
                Utility.Constants.REQ_BOUND_TYPE // all REQ

            );

            // On failure the loader is hidden and null is returned, which is the same value
            // returned on success below.
            if (responseInv == null || responseInv.ResponseMessage.Error != null)
            {
                App.LoggingService.Debug("Failed to get all requisition");
                App.LoggingService.Debug("Response : " + JsonConvert.SerializeObject(responseInv));
                MPLoader.HideLoader();
                return null;
            }

            MPLoader.HideLoader();
            // Here null means the load finished without an MPError.
            return null;
        }

        /// <summary>
        /// Used to company mnemonic list from database.
        /// </summary>
        public async Task<bool> DeleteCompaniesFromDB()
        {
            // Clears the company table through CompanyRepository. The result is false when SQLite
            // throws and true otherwise; any other exception is logged and rethrown.
            try
            {
                await CompanyRepository.DeleteAllFromTable(1); // delete all data from company table
            }
            catch (SQLiteException ex)
            {
                App.LoggingService.Info("Database exception in UpdateCompanyLevelData API : " + ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in UpdateCompanyLevelData API :" + ex.Message);
                throw ex;
            }
            return true;

        }

        /// <summary>
        /// method to delete user level data - user specific
        /// </summary>
        /// <returns></returns>
        public async Task<bool> DeleteUserLevelData()
        {
            // Clears five user-level tables one after another. If one delete throws, the deletes
            // after it are not attempted; a SQLite failure then gives false, and any other
            // exception is rethrown.
            try
            {

                await _userRepo.DeleteAllFromTable(1);
                await _permissionRepo.DeleteAllFromTable(1);
                await _notificationRepo.DeleteAllFromTable(1);
                await UserRepository.DeleteAllFromTable(1);
                await CodeTypeSystemRepository.DeleteAllFromTable(1);
            }
            catch (SQLiteException ex)
            {
                App.LoggingService.Info("Database exception in UpdateCompanyLevelData API : " + ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in UpdateCompanyLevelData API :" + ex.Message);
                throw ex;
            }
            return true;
        }
        /// <summary>
        /// Clears the company-wide tables: locations, UDFs, references and their values, settings
        /// through _SettingService, and suppliers. The result rules match the other delete methods:
        /// false on SQLiteException, true on success, and rethrow otherwise. A failure skips the
        /// tables after it.
        /// </summary>
        public async Task<bool> DeleteCompanyLevelData()
        {
            try
            {
                await LocationRepository.DeleteAllFromTable(1);
                await UdfRepository.DeleteAllFromTable(1);
                await ReferenceRepository.DeleteAllFromTable(1);
                await ReferenceValuesRepository.DeleteAllFromTable(1);
                await _SettingService.DeleteAllFromTable(1);
                await SupplierRepository.DeleteAllFromTable(1);
            }
            catch (SQLiteException ex)
            {
                App.LoggingService.Info("Database exception in UpdateCompanyLevelData API : " + ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in UpdateCompanyLevelData API :" + ex.Message);
                throw ex;
            }
            return true;

        }
        /// <summary>
        /// Used to Locations list from database.
        /// </summary>
        public async Task<bool> DeleteLocationsFromDB()
        {
            // Clears only the location table, through LocationRepository. DeleteCompanyLevelData
            // clears this same table as its first step.
            try
            {
                await LocationRepository.DeleteAllFromTable(1); // delete all data from location table
            }
            catch (SQLiteException ex)
            {
                App.LoggingService.Info("Database exception in UpdateCompanyLevelData API : " + ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in UpdateCompanyLevelData API :" + ex.Message);
                throw ex;
            }
            return true;

        }


        /// <summary>
        /// method to delete location level data - location specific
        /// </summary>
        /// <returns></returns>
        public async Task<bool> DeleteLocationLevelData()
        {
            // Clears thirteen location-scoped tables in the order written: component items,
            // inventory, item and kit attachments, kits, aliases, bins, and the restock and
            // transfer requisitions with their lines. A throw at any step leaves the later tables
            // as they were.
            try
            {

                await ComponentItemRepository.DeleteAllFromTable(1);
                await InventoryRepository.DeleteAllFromTable(1);
                await ItemAttachmentRepository.DeleteAllFromTable(1);
                await KitAttachmentsRespository.DeleteAllFromTable(1);
                await KitComponentRepository.DeleteAllFromTable(1);
                await KitInventoryRepository.DeleteAllFromTable(1);
                await KitRepository.DeleteAllFromTable(1);
                await ItemAliasRepository.DeleteAllFromTable(1);
                await InventoryBinRepository.DeleteAllFromTable(1);
                await RestockRequisitionLineRepository.DeleteAllFromTable(1);
                await RestockRequisitionRepository.DeleteAllFromTable(1);
                await TransferRequistionRepository.DeleteAllFromTable(1);
                await TransferRequistionLineRespository.DeleteAllFromTable(1);
            }
            catch (SQLiteException ex)
            {
                App.LoggingService.Info("Database exception in UpdateLocationLevelData API : " + ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in UpdateLocationLevelData API :" + ex.Message);
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Replaces one company's locations, UDFs and references with those in _userDatabase. When
        /// oldCompanyMnemonic is null or empty, the saves run without any prior delete. Each
        /// collection is saved only when it is not null. Returns false on SQLiteException and true
        /// on success, and rethrows anything else.
        /// </summary>
        public async Task<bool> UpdateCompanyLevelData(string oldCompanyMnemonic)
        {
            // Save data with changes from Master DB
            // delete location , udf , reference

            // update existing values
            // add new
            try
            {
                if (!string.IsNullOrEmpty(oldCompanyMnemonic))
                {
                    App.LoggingService.Debug("Deleting data for company: " + oldCompanyMnemonic);
                    // These deletes are scoped by the old company's mnemonic rather than clearing
                    // whole tables, and they finish before any save starts.
                    await _locRepo.DeleteLocationsWithCompany(oldCompanyMnemonic);
                    await _udfRepo.DeleteUdfsWithCompany(oldCompanyMnemonic);
                    await _referenceRepo.DeleteReferenceWithCompany(oldCompanyMnemonic);
                }

                if (_userDatabase.Locations != null)
                {
                    await _locRepo.SaveLocations(_userDatabase.Locations);
                }
                if (_userDatabase.References != null)
                {
                    await _referenceRepo.SaveReferences(_userDatabase.References);
                }
                if (_userDatabase.Udfs != null)
                {
                    await _udfRepo.SaveUdfs(_userDatabase.Udfs);
                }
            }
            catch (SQLiteException ex)
            {
                App.LoggingService.Info("Database exception in UpdateCompanyLevelData API : " + ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in UpdateCompanyLevelData API :" + ex.Message);
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Refills the location-level tables from _userDatabase. DeleteData(false, true, false)
        /// runs first. Then component items, bundle components, suppliers, item aliases,
        /// inventories and bins are saved, each only when its collection is not null.
        /// SaveRequisitionsInDB always runs last. After each save, the current _dbStopWatch reading
        /// in milliseconds is logged. Returns false on SQLiteException and true on success,
        /// rethrows other exceptions, and runs no step after a failure.
        /// </summary>
        public async Task<bool> UpdateLocationLevelData()
        {
            try
            {
                await DeleteData(false, true, false);

                if (_userDatabase.ComponentItems != null)
                {
                    App.LoggingService.Debug("Saving ComponentItems");
                    // Component items are cut down to one per item_name before saving. For
                    // example, two entries that are both named "X" are saved as a single item.
                    var componentItems = _userDatabase.ComponentItems.DistinctBy(i => i.item_name).ToList();
                    await _componentItemRepo.SaveComponentItems(componentItems);
                    App.LoggingService.Debug(" ElapsedTime SaveComponentItems : " + _dbStopWatch.ElapsedMilliseconds);
                }
                if (_userDatabase.BundleComponents != null)
                {
                    App.LoggingService.Debug("Saving BundleComponents");
                    await _bundleComponentRepo.SaveBundleComponents(_userDatabase.BundleComponents);
                    App.LoggingService.Debug(" ElapsedTime SaveBundleComponents : " + _dbStopWatch.ElapsedMilliseconds);
                }

                if (_userDatabase.Suppliers != null)
                {
                    App.LoggingService.Debug("Saving Suppliers");
                    await _supplierRepo.SaveSuppliers(_userDatabase.Suppliers);
                    App.LoggingService.Debug(" ElapsedTime SaveSuppliers : " + _dbStopWatch.ElapsedMilliseconds);
                }

                if (_userDatabase.ItemAliases != null)
                {
                    App.LoggingService.Debug("Saving ItemAliases");
                    await _itemAliasRepo.SaveAliases(_userDatabase.ItemAliases);
                    App.LoggingService.Debug(" ElapsedTime SaveAliases : " + _dbStopWatch.ElapsedMilliseconds);
                }

                if (_userDatabase.Inventories != null)
                {
                    App.LoggingService.Debug("Saving Inventories");
                    await _inventoryRepo.SaveInventories(_userDatabase.Inventories);
                    App.LoggingService.Debug(" ElapsedTime SaveInventories : " + _dbStopWatch.ElapsedMilliseconds);
                }

                if (_userDatabase.InventoryBins != null)
                {
                    App.LoggingService.Debug("Saving InventoryBins");
                    await _inventoryBinRepo.SaveAllBins(_userDatabase.InventoryBins);
                    App.LoggingService.Debug(" ElapsedTime SaveAllBins : " + _dbStopWatch.ElapsedMilliseconds);
                }

                // Requisitions are saved whether or not any of the collections above were present.
                await SaveRequisitionsInDB();
            }
            catch (SQLiteException ex)
            {
                App.LoggingService.Info("Database exception in UpdateLocationLevelData API : " + ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in UpdateLocationLevelData API :" + ex.Message);
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Gets all permission from database
        /// </summary>
        public async Task<List<Permission>> GetAllPermissionFromDatabase()
        {
            // A new PermissionsRepository is created on each call. Any exception, SQLite or not,
            // is logged and swallowed, and the empty list created here is returned. A failure and
            // a table with no permissions therefore both give an empty list.
            PermissionsRepository _permissionRepository = new PermissionsRepository();
            List<Permission> permission = new List<Permission>();
            try
            {
                permission = await _permissionRepository.Get(1);
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in GetAllPermissionFromDatabase :" + ex.Message);
            }
            return permission;
        }
        /// <summary>
        /// Get List of offlinetransactions
        /// </summary>
        public async Task<List<OfflineTransaction>> GetOfflineTransactions()
        {
            // Returns whatever _offlineTranRepo.Get(1) yields. On any exception it logs the error
            // and returns the empty list created here instead of throwing.
            List<OfflineTransaction> offlineTransactions = new List<OfflineTransaction>();
            try
            {
                offlineTransactions = await _offlineTranRepo.Get(1);
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in offlineTransactions :" + ex.Message);
            }
            return offlineTransactions;
        }

        /// <summary>
        /// Follows the same pattern for failed transactions: it returns the repository result on
        /// success and an empty list after logging on any exception.
        /// </summary>
        public async Task<List<FailedTransaction>> GetfailedTransactions()
        {
            List<FailedTransaction> failedTransactions = new List<FailedTransaction>();
            try
            {
                failedTransactions = await _failedTransactionRepo.Get(1);
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in GetfailedTransactions :" + ex.Message);
            }
            return failedTransactions;
        }
    }
}
