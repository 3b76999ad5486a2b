/*
 * Fetches account and item data for screens, from the Mobile API when there is a connection and
 * otherwise from the local SQLite store, and wraps each result in a ResponseDetails. Remote calls
 * go through RestClient or through _utility's HTTP envelope helpers. Location and inventory
 * lookups read local repositories and shape pages with search ranking, and
 * _configuration.TransactionType decides whether bundles and attachment info are included. Most
 * methods handle errors the same way: an MPException shows an alert and becomes a custom error
 * with code "1000", a SQLiteException becomes code "1100", and any other exception is logged and
 * rethrown. saveInventoriesLocalDB writes a server inventory response into _userDatabase and the
 * local repositories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuasaLio.BusinessLayer.Entity;
using QuasaLio.BusinessLayer.Entity.DeltaDBModels;
using QuasaLio.BusinessLayer.Entity.DeltaEntities;
using QuasaLio.DAL;
using QuasaLio.Extensions;
using talrerio.im.Utility;
using talrerio.im.Helpers;
using talrerio.im.Entity;
using System.Net;
using Body = talrerio.im.Entity.Body;
using Loc = talrerio.im.Entity.Loc;
using Locs = talrerio.im.Entity.Locs;
using ItemAttachments = talrerio.im.Db_Entity.ItemAttachments;
using Inventory = talrerio.im.Db_Entity.Inventory;
using InventoryBin = talrerio.im.Db_Entity.InventoryBin;
using talrerio.im.Db_Entity;
using System.Collections.Concurrent;
using System.Dynamic;
using Plugin.RestClient;
using QuasaLio.Sync.DAL;
using QuasaLio.Logger;
using SQLite;

namespace talrerio.im.DM
{
    /// <summary>
    /// DATA Manager class to hold utility methods and to fetch data from proper source
    /// </summary>
    public sealed partial class DataManager
    {
        /// <summary>
        /// Asks the server for a company's terms and conditions for the given user. With no
        /// connection nothing is assigned, so the caller gets null. A non-OK reply is only logged
        /// and is still returned, so the caller must check its status.
        /// </summary>
        public async Task<ResponseDetails> GetTermsAndConditions(string companyMnemonic, string username, string token, string appUrl)
        {
            // Stays null when there is no connection, because only the connected branch assigns
            // it.
            ResponseDetails responseDetails = null;

            try
            {
                //Check if internet is available
                if (IsConnectedToIntrenet())
                {
                    var responsePortable = new RestClient<Companies>();
                    responseDetails = await responsePortable.GetTermsAndConditions(companyMnemonic, username, token, appUrl);

                    // HttpStatusCode.OK.ToString() is "OK", so success means the status text is
                    // exactly "OK". This branch only logs and does not change the result.
                    if (responseDetails == null || !responseDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                    {
                        App.LoggingService.Debug("Failed to get terms & conditions");
                    }
                }
            }
            catch (MPException ex)
            {
                // The alert is awaited before the response is replaced by a custom error that
                // carries the network error text and code "1000".
                await ShowExceptionAlert(ex);
                responseDetails = GetCustomError(QuasaLio.AppResources.NetworkError, 1000.ToString());
            }
            catch (SQLiteException sqEx)
            {
                // The database error message becomes the custom error text, with code "1100".
                App.LoggingService.Info("Database exception in GetCompanyDetails API : " + sqEx.Message);
                responseDetails = GetCustomError(sqEx.Message, 1100.ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in GetCompanyDetails API:" + ex.Message);
                // Errors of any other type are logged and passed on to the caller, so no
                // ResponseDetails comes back.
                throw ex;
            }

            return responseDetails;
        }

        /// <summary>
        /// Requests a one-time password for the user and e-mail through
        /// RestClient&lt;ResponseDetails&gt;. It is null when offline, and a non-OK reply is logged
        /// but still returned.
        /// </summary>
        public async Task<ResponseDetails> GetOTP(string companyMnemonic, string username, string email, string token, string appUrl)
        {
            ResponseDetails responseDetails = null;

            try
            {
                //Check if internet is available
                if (IsConnectedToIntrenet())
                {
                    var responsePortable = new RestClient<ResponseDetails>();
                    responseDetails = await responsePortable.GetOTP(companyMnemonic, username, email, token, appUrl);

                    if (responseDetails == null || !responseDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                    {
                        App.LoggingService.Debug("Failed to get otp");
                    }
                }
            }
            catch (MPException ex)
            {
                await ShowExceptionAlert(ex);
                responseDetails = GetCustomError(QuasaLio.AppResources.NetworkError, 1000.ToString());
            }
            catch (SQLiteException sqEx)
            {
                App.LoggingService.Info("Database exception in GetCompanyDetails API : " + sqEx.Message);
                responseDetails = GetCustomError(sqEx.Message, 1100.ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in GetCompanyDetails API:" + ex.Message);
                throw ex;
            }

            return responseDetails;
        }

        /// <summary>
        /// Sends the one-time password the user entered, together with the id, user and e-mail it
        /// belongs to. It is null when offline, and a failed status is logged and returned
        /// unchanged.
        /// </summary>
        public async Task<ResponseDetails> SubmitOTP(string companyMnemonic, string username, string email, string id, string otp, string token, string appUrl)
        {
            ResponseDetails responseDetails = null;

            try
            {
                //Check if internet is available
                if (IsConnectedToIntrenet())
                {
                    var responsePortable = new RestClient<ResponseDetails>();
                    responseDetails = await responsePortable.SubmitOTP(companyMnemonic, username, email, id, otp, token, appUrl);

                    if (responseDetails == null || !responseDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                    {
                        App.LoggingService.Debug("Failed to submit otp");
                    }
                }
            }
            catch (MPException ex)
            {
                await ShowExceptionAlert(ex);
                responseDetails = GetCustomError(QuasaLio.AppResources.NetworkError, 1000.ToString());
            }
            catch (SQLiteException sqEx)
            {
                App.LoggingService.Info("Database exception in GetCompanyDetails API : " + sqEx.Message);
                responseDetails = GetCustomError(sqEx.Message, 1100.ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in GetCompanyDetails API:" + ex.Message);
                throw ex;
            }

            return responseDetails;
        }

        /// <summary>
        /// Sets a new password at the given Mobile API address. The forgot-password flow has no
        /// session, so no token is sent; "Login" as the logging name keeps the password out of the
        /// request log.
        /// </summary>
        public async Task<ResponseDetails> ChangePassword(string username, string password, string appUrl)
        {
            // Only MPException is caught here, so every other exception reaches the caller. With
            // no connection the result is null.
            ResponseDetails responseDetails = null;
            try
            {
                if (IsConnectedToIntrenet())
                    responseDetails = await _utility.GetHttpContentResponse(null, appUrl, _utility.GetChangePasswordEnvelope(username, password), "Login");
            }
            catch (MPException ex)
            {
                await ShowExceptionAlert(ex);
                responseDetails = GetCustomError(QuasaLio.AppResources.NetworkError, 1000.ToString());
            }
            return responseDetails;
        }

        /// <summary>
        /// Support e-mail and phone of a company, read from the Mobile API at appUrl.
        /// </summary>
        public async Task<ResponseDetails> GetBrandingInfo(string appUrl, string companyId)
        {
            // Only MPException is caught, and the result is null when offline.
            ResponseDetails responseDetails = null;
            try
            {
                if (IsConnectedToIntrenet())
                    responseDetails = await _utility.GetHttpContentResponse(null, appUrl, _utility.GetBrandingInfoEnvelope(companyId), "Getting branding info");
            }
            catch (MPException ex)
            {
                await ShowExceptionAlert(ex);
                responseDetails = GetCustomError(QuasaLio.AppResources.NetworkError, 1000.ToString());
            }
            return responseDetails;
        }

        /// <summary>
        /// When online, asks the server for transactions of the given types, date range and page
        /// (Start, Limit). When offline, it ignores those filters and builds the list from locally
        /// stored offline transactions for _configuration.DefaultLocationID.
        /// </summary>
        public async Task<ResponseDetails> GetRecentTransactions(
            string CompanyMnemonic,
            string LocationMnemonic,
            string txTypes,
            DateTime fromDate,
            DateTime toDate,
            int Start,
            int Limit,
            string Token,
            string AppUrl)
        {
            ResponseDetails responseDetails = null;

            try
            {
                if (IsConnectedToIntrenet())
                {
                    var responsePortable = new RestClient<ResponseDetails>();
                    responseDetails = await responsePortable.GetRecentTransactions(
                        CompanyMnemonic,
                        LocationMnemonic,
                        txTypes,
                        fromDate,
                        toDate,
                        Start,
                        Limit,
                        Token,
                        AppUrl);

                    if (responseDetails == null || !responseDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                    {
                        App.LoggingService.Debug("Failed to get terms & conditions");
                    }
                }
                else
                {
                    // The offline branch creates ResponseMessage first because
                    // OfflineRecentTransactions sets Body on it. Status is not set here, and with
                    // no usable offline transactions Body stays unset as well.
                    responseDetails = new ResponseDetails();
                    responseDetails.ResponseMessage = new ResponseMessage();
                    responseDetails = await OfflineRecentTransactions(responseDetails, _configuration.DefaultLocationID);
                }
            }
            catch (MPException ex)
            {
                // MPException gives code "1000", SQLiteException gives code "1100", and anything
                // else is logged and rethrown, as in the other remote calls.
                await ShowExceptionAlert(ex);
                responseDetails = GetCustomError(QuasaLio.AppResources.NetworkError, 1000.ToString());
            }
            catch (SQLiteException sqEx)
            {
                App.LoggingService.Info("Database exception in GetRecentTransactions API : " + sqEx.Message);
                responseDetails = GetCustomError(sqEx.Message, 1100.ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in GetRecentTransactions API:" + ex.Message);
                throw ex;
            }
            return responseDetails;
        }

        /// <summary>
        /// Turns stored offline transactions at one location into a RecentTransactions list. Each
        /// transaction found in the failed-transaction store is skipped, and so is any whose detail
        /// lookup returns null. Only Issue and Return types are converted, so other types are
        /// dropped. The input response is returned; its Body is replaced only when the location has
        /// at least one offline transaction.
        /// </summary>
        public async Task<ResponseDetails> OfflineRecentTransactions(ResponseDetails responseDetails, Guid? LocationId)
        {
            var offlineTransList = await Instance.GetOfflineTransactionsBasedOnLocation(LocationId);
            var recentTransactions = new RecentTransactions();
            var recentTransactionList = new List<RecentTransaction>();
            recentTransactions.Transaction = recentTransactionList;
            if (offlineTransList?.Count > 0)
            {
                foreach (OfflineTransaction offlineTrans in offlineTransList)
                {
                    // A transaction already recorded as failed is left out of the recent list.
                    if (!await Instance.CheckTransactionExistInFailedTransaction(offlineTrans.transaction_id))
                    {
                        App.LoggingService.Debug("SyncTransactions trans id: " + offlineTrans.transaction_id.ToString());
                        var transactionDetails = await Instance.GetTransactionDetail(offlineTrans.transaction_id);
                        if (transactionDetails != null)
                        {
                            TransactionType type;
                            // Enum.TryParse accepts either a name or a numeric string. If parsing
                            // fails, type keeps the enum's zero value, which matches a case below
                            // only if Issue or Return is that value.
                            Enum.TryParse(offlineTrans.transaction_type.ToString(), out type);
                            // An empty RecentTransaction is passed to the converter, which returns
                            // the filled result used below.
                            RecentTransaction recentTransaction = new RecentTransaction();
                            switch (type)
                            {
                                case TransactionType.Issue:
                                    recentTransaction = await IssueTransaction(transactionDetails, recentTransaction);
                                    recentTransactionList.Add(recentTransaction);
                                    recentTransactions.Transaction = recentTransactionList;
                                    break;
                                case TransactionType.Return:
                                    recentTransaction = await ReturnTransaction(transactionDetails, recentTransaction);
                                    recentTransactionList.Add(recentTransaction);
                                    recentTransactions.Transaction = recentTransactionList;
                                    break;
                            }
                        }
                    }
                }

                // Sorts newest first. For example, dates at times 9, 11 and 10 come out in the
                // order 11, 10, 9.
                var sortedTransaction = recentTransactions.Transaction.OrderByDescending(x => x._TransactionDate).ToList();
                recentTransactions.Transaction = sortedTransaction;

                // The whole Body is replaced, so Transactions is the only part of Body this path
                // sets.
                responseDetails.ResponseMessage.Body = new Body() { Transactions = recentTransactions };
            }
            return responseDetails;
        }

        /// <summary>
        /// Converts the stored detail rows of an Issue transaction into the RecentTransaction shape
        /// by delegating to _dAL2SALConverter.
        /// </summary>
        public async Task<RecentTransaction> IssueTransaction(List<TransactionDetail> transactionDetails, RecentTransaction recentTransaction)
        {
            return await _dAL2SALConverter.DAL2SALRecentIssueTransaction(transactionDetails, recentTransaction);
        }

        /// <summary>
        /// Return counterpart of IssueTransaction, using the converter's return mapping.
        /// </summary>
        public async Task<RecentTransaction> ReturnTransaction(List<TransactionDetail> transactionDetails, RecentTransaction recentTransaction)
        {
            return await _dAL2SALConverter.DAL2SALRecentReturnTransaction(transactionDetails, recentTransaction);
        }

        /// <summary>
        /// Builds the location list from the local LocationRepository only; companyMnemonic, token
        /// and appUrl are not used. Restricted locations are removed, the rest are converted to
        /// Locs for the response, and a sorted, filtered copy is stored in
        /// _configuration.LocationList.
        /// </summary>
        public async Task<ResponseDetails> GetLocationDetails(string companyMnemonic, string token, string appUrl)
        {
            ResponseDetails responseDetails = null;

            try
            {
                    // Starts from the utility's empty response so that Status and Body already
                    // exist to be filled.
                    responseDetails = _utility.GetEmptyResponse();

                    var locList = await Instance.LocationRepository.GetAllWithChildren(null);
                    // Restricted locations are dropped before the count, so _TotalRecords counts
                    // only unrestricted ones.
                    locList = locList.Where(x => !x.Restricted).ToList();

                    if (locList != null)
                    {

                        responseDetails.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                        responseDetails.ResponseMessage.Status._TotalRecords = locList.Count.ToString();

                    Locs locs = await _dAL2SALConverterDelta.DAL2SALLocs(locList);

                    // The response Body carries locs exactly as converted. Only the configuration
                    // receives the sorted and filtered list.
                    List<Loc> locationsList = _utility.GetSortedFilteredLocationList(locs.Loc);
                    if (locationsList != null)
                    {
                        // If the helper returns null, the previous LocationList in configuration
                        // is kept.
                        _configuration.LocationList = locationsList;
                    }
                    responseDetails.ResponseMessage.Body.Locs = locs;
                }
                else
                    {
                        responseDetails.ResponseMessage.Error = new talrerio.im.Entity.Error();
                        responseDetails.ResponseMessage.Body = null;
                    }
            }
            catch (MPException ex)
            {
                await ShowExceptionAlert(ex);
                responseDetails = GetCustomError(QuasaLio.AppResources.NetworkError, 1000.ToString());
            }
            catch (SQLiteException sqEx)
            {
                App.LoggingService.Info("Database exception in GetLocationDetails API : " + sqEx.Message);
                responseDetails = GetCustomError(sqEx.Message, 1100.ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in GetLocationDetails API :" + ex.Message);
                throw ex;
            }


            return responseDetails;
        }

        /// <summary>
        /// True for Return, Issue and FreeIssueReplenishment, and false for every other transaction
        /// type.
        /// </summary>
        public bool IsReturnIssueOrFreeIssueTx(Configuration config)
        {
            return (config.TransactionType == TransactionType.Return || config.TransactionType == TransactionType.Issue || config.TransactionType == TransactionType.FreeIssueReplenishment);
        }

        /// <summary>
        /// True only for Return and Issue. The item lookups below use it to decide whether bundles
        /// are included.
        /// </summary>
        public bool IsReturnIssueTx(Configuration config)
        {
            return (config.TransactionType == TransactionType.Return || config.TransactionType == TransactionType.Issue);
        }

        /// <summary>
        /// Pages through inventory at Settings.CurrentLocationID from the local store; appUrl,
        /// token, locMnemonic and forceOffline are not used. Without a search string the repository
        /// pages directly. With one, each space-separated word is searched over all rows, the hits
        /// are merged and deduplicated by ID, and SortSearchedItemsByRank ranks them and cuts the
        /// page. For example, "blue glove" returning {A,B} and {B,C} becomes {A,B,C} before
        /// ranking.
        /// </summary>
        public async Task<ResponseDetails> GetIssuedItemDetails(
            string companyMnemonic,
            string token,
            string appUrl,
            string locMnemonic,
            int startIndex,
            int limit,
            string searchStr = null,
            bool forceOffline = false)
        {
            ResponseDetails responseDetails = null;

            try
            {
                // Bundles appear only during Issue or Return transactions.
                bool getBundles = IsReturnIssueTx(_configuration);

                    responseDetails = _utility.GetEmptyResponse();

                    List<ItemInventoryModel> dbComponentInvList = new List<ItemInventoryModel>();

                    int totalRecord = 0;

                    // An empty or null search string uses the repository's own startIndex and
                    // limit paging.
                    if (string.IsNullOrEmpty(searchStr))
                    {
                        (int totalRecords, List<ItemInventoryModel> components) = await ComponentItemRepository.GetAllInventoryItems(Convert.ToString(Settings.CurrentLocationID), startIndex, limit, getBundles);
                        totalRecord = totalRecords;
                        dbComponentInvList = components;
                    }
                    else
                    {
                        // Repeated spaces give no empty words. A string of only spaces yields no
                        // words, an empty list, and so the error response.
                        string[] words = searchStr.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                        foreach (var word in words)
                        {
                            (int totalRecords, List<ItemInventoryModel> components) = await ComponentItemRepository.SearchInventoryItems(Convert.ToString(Settings.CurrentLocationID), word, 0, int.MaxValue, getBundles);

                            dbComponentInvList.AddRange(components);
                            // This running sum can count an item once per matching word. It is
                            // replaced by the ranked total whenever any item matched.
                            totalRecord += totalRecords;
                        }
                        // An item matched by several words is kept once, so it is not duplicated
                        // on the page.
                        dbComponentInvList = ListExtensions.DistinctBy(dbComponentInvList, x => x.ID).ToList();

                        if (dbComponentInvList != null && dbComponentInvList.Count > 0)
                        {
                            (int totalRec, List<ItemInventoryModel> components) = await Task.Run(() => SortSearchedItemsByRank(dbComponentInvList, searchStr, startIndex, limit));
                            totalRecord = totalRec;
                            dbComponentInvList = components;
                        }
                    }

                    if (dbComponentInvList != null && dbComponentInvList.Count > 0)
                    {
                        // Attachment info is added for Issue, Return, FreeIssueReplenishment and
                        // CreateTransfer, and for no other type.
                        if (getBundles || _configuration.TransactionType == TransactionType.FreeIssueReplenishment || _configuration.TransactionType == TransactionType.CreateTransfer)
                        {
                            var componentsList = await ComponentItemRepository.AddItemAttachmentsInfo(dbComponentInvList);
                            dbComponentInvList = componentsList;
                        }

                        App.LoggingService.Debug("inv size: " + dbComponentInvList.Count.ToString());
                        responseDetails.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                        // Reports the total across all pages, not the size of the current page.
                        responseDetails.ResponseMessage.Status._TotalRecords = totalRecord.ToString();
                        responseDetails.ResponseMessage.Body.Items = _dAL2SALConverterDelta.DAL2SALComponentItemWithInventory(dbComponentInvList);
                    }
                    else
                    {
                        App.LoggingService.Debug("No inventories found");
                        // No matches produce an Error object and a null Body, while Status keeps
                        // the empty template's value.
                        responseDetails.ResponseMessage.Error = new talrerio.im.Entity.Error();
                        responseDetails.ResponseMessage.Body = null;
                    }
            }
            catch (MPException ex)
            {
                await ShowExceptionAlert(ex);
                responseDetails = GetCustomError(QuasaLio.AppResources.NetworkError, 1000.ToString());
            }
            catch (SQLiteException sqEx)
            {
                App.LoggingService.Info("Database exception in GetIssuedItemDetails API : " + sqEx.Message);
                responseDetails = GetCustomError(sqEx.Message, 1100.ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in GetIssuedItemDetails API :" + ex.Message);
                throw ex;
            }

            return responseDetails;
        }

        /// <summary>
        /// Asks ComponentItemRepository to rebuild its indexes.
        /// </summary>
        public async Task ReIndexing()
        {
            await ComponentItemRepository.ReIndexes();
        }

        /// <summary>
        /// For a non-bundle item, loads its attachments through BackgroundSyncService and merges
        /// them in with ComponentItemRepository. Bundles come back untouched. Every exception is
        /// logged and swallowed, so a failure returns the item as it was passed in.
        /// </summary>
        public async Task<Item> GetItemAttachmentsWithItemID(Guid itemID, Item item)
        {
            try
            {
                if (!item._IsBundle)
                {
                    var items = await BackgroundSyncService.Instance.GetItemAttachmentsWithItemID(itemID);
                    // Only a non-null result is merged; otherwise the item is returned unchanged.
                    if (items != null)
                    {
                        item = await ComponentItemRepository.AddItemAttachmentsWithItem(item, items);
                    }
                }
            }
            catch (MPException ex)
            {
                App.LoggingService.Info("Exception in GetItemAttachmentsWithItemID API :" + ex.Message);
            }
            catch (SQLiteException sqEx)
            {
                App.LoggingService.Info("Database exception in GetItemAttachmentsWithItemID API : " + sqEx.Message);
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in GetItemAttachmentsWithItemID API :" + ex.Message);
            }
            return item;

        }

        /// <summary>
        /// Same flow as GetIssuedItemDetails, except that inventory comes from
        /// GetInventoryForLocations for a destination and source location. In search mode each word
        /// is passed as the repository's filter. A null location id reaches the repository as an
        /// empty string, since Convert.ToString of a null object returns string.Empty.
        /// </summary>
        public async Task<ResponseDetails> GetLocationsItemDetails(
            string companyMnemonic,
            string token,
            string appUrl,
            int startIndex,
            int limit,
            string searchStr = null,
            Guid? destinationLocId = null,
            Guid? sourceLocId = null,
            bool forceOffline = false)
        {
            ResponseDetails responseDetails = null;

            try
            {
                bool getBundles = IsReturnIssueTx(_configuration);

                    responseDetails = _utility.GetEmptyResponse();

                    List<ItemInventoryModel> dbComponentInvList = new List<ItemInventoryModel>();

                    int totalRecord = 0;

                    if (string.IsNullOrEmpty(searchStr))
                    {
                        (int totalRecords, List<ItemInventoryModel> components) = await ComponentItemRepository.GetInventoryForLocations(Convert.ToString(destinationLocId), Convert.ToString(sourceLocId), startIndex, limit, getBundles);
                        totalRecord = totalRecords;
                        dbComponentInvList = components;
                    }
                    else
                    {
                        string[] words = searchStr.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                        foreach (var word in words)
                        {
                            (int totalRecords, List<ItemInventoryModel> components) = await ComponentItemRepository.GetInventoryForLocations(Convert.ToString(destinationLocId), Convert.ToString(sourceLocId), 0, int.MaxValue, getBundles, word);

                            dbComponentInvList.AddRange(components);
                            totalRecord += totalRecords;
                        }
                        // Items matched by more than one word are kept once before ranking.
                        dbComponentInvList = ListExtensions.DistinctBy(dbComponentInvList, x => x.ID).ToList();

                        if (dbComponentInvList != null && dbComponentInvList.Count > 0)
                        {
                            (int totalRec, List<ItemInventoryModel> components) = await Task.Run(() => SortSearchedItemsByRank(dbComponentInvList, searchStr, startIndex, limit));
                            totalRecord = totalRec;
                            dbComponentInvList = components;
                        }
                    }

                    if (dbComponentInvList != null && dbComponentInvList.Count > 0)
                    {
                        // Same transaction types as in GetIssuedItemDetails decide whether
                        // attachment info is added.
                        if (getBundles || _configuration.TransactionType == TransactionType.FreeIssueReplenishment || _configuration.TransactionType == TransactionType.CreateTransfer)
                        {
                            var componentsList = await ComponentItemRepository.AddItemAttachmentsInfo(dbComponentInvList);
                            dbComponentInvList = componentsList;
                        }

                        App.LoggingService.Debug("inv size: " + dbComponentInvList.Count.ToString());
                        responseDetails.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                        responseDetails.ResponseMessage.Status._TotalRecords = totalRecord.ToString();
                        responseDetails.ResponseMessage.Body.Items = _dAL2SALConverterDelta.DAL2SALComponentItemWithInventory(dbComponentInvList);
                    }
                    else
                    {
                        App.LoggingService.Debug("No inventories found");
                        // An empty result sets Error and clears Body, while Status keeps the
                        // template's value.
                        responseDetails.ResponseMessage.Error = new talrerio.im.Entity.Error();
                        responseDetails.ResponseMessage.Body = null;
                    }
            }
            catch (MPException ex)
            {
                await ShowExceptionAlert(ex);
                responseDetails = GetCustomError(QuasaLio.AppResources.NetworkError, 1000.ToString());
            }
            catch (SQLiteException sqEx)
            {
                App.LoggingService.Info("Database exception in GetIssuedItemDetails API : " + sqEx.Message);
                responseDetails = GetCustomError(sqEx.Message, 1100.ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in GetIssuedItemDetails API :" + ex.Message);
                throw ex;
            }

            return responseDetails;
        }

        /// <summary>
        /// Removes the item's stored attachments from the database right away, then adds new rows
        /// to dbItemAttachments without saving them. An item whose response has no attachments
        /// therefore ends up with none stored.
        /// </summary>
        private async Task setItemAttachmentsList(List<ItemAttachments> dbItemAttachments, Item item)
        {
            // The delete happens even when the new attachment list is empty, so stale rows are
            // never kept.
            await _itemAttachmentsRepo.DeleteAttachmentsForItem(item._Id);

            if (item.Attachments != null && item.Attachments.Attachment.Any())
            {
                foreach (var attachment in item.Attachments.Attachment)
                {
                    // Each response attachment maps field for field onto a database row: name,
                    // item number, path, description and type.
                    ItemAttachments dbAttachment = new ItemAttachments
                    {
                        name = attachment.Name,
                        item_name = attachment.ItemNumber,
                        url = attachment.AttachmentPath,
                        description = attachment.Description,
                        type = attachment.AttachmentType
                    };
                    dbItemAttachments.Add(dbAttachment);
                }
            }
        }

        /// <summary>
        /// Stores a successful inventory response locally. A null response or a non-OK status does
        /// nothing. Items are deduplicated by _Id, their inventory, bin and attachment rows are
        /// collected, and they are then saved in order: inventories, bins, attachments.
        /// </summary>
        public async Task saveInventoriesLocalDB(ResponseDetails responseDetails)
        {
            if (responseDetails != null)
            {
                if (responseDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                {
                    List<Inventory> dbInventoryList = new List<Inventory>();
                    List<InventoryBin> dbInventoryBins = new List<InventoryBin>();
                    List<ItemAttachments> dbItemAttachments = new List<ItemAttachments>();
                    Items items = responseDetails.ResponseMessage.Body.Items;
                    if (items != null)
                    {
                        // An item that appears twice with the same _Id is processed once, so its
                        // rows are not collected twice.
                        foreach (Item item in ListExtensions.DistinctBy(items.Item, i => i._Id))
                        {
                            // Receives the inventory and bin lists that are saved together below.
                            setDBInventoryList(dbInventoryList, dbInventoryBins, item);
                            // The item's stored attachments are deleted and its new rows added to
                            // dbItemAttachments before the save below.
                            await setItemAttachmentsList(dbItemAttachments, item);
                        }
                        // The collected lists are held on _userDatabase, and the saves below read
                        // them from there.
                        _userDatabase.Inventories = dbInventoryList;
                        _userDatabase.InventoryBins = dbInventoryBins;
                        _userDatabase.ItemAttachments = dbItemAttachments;

                        await _inventoryRepo.SaveInventories(_userDatabase.Inventories);
                        await _inventoryBinRepo.SaveAllBins(_userDatabase.InventoryBins);
                        await _itemAttachmentsRepo.SaveItemAttachments(_userDatabase.ItemAttachments);
                    }
                    else
                    {
                        // With no Items in an OK response, the cached lists are cleared and
                        // nothing is written to the database.
                        _userDatabase.Inventories = null;
                        _userDatabase.InventoryBins = null;
                        _userDatabase.ItemAttachments = null;
                        App.LoggingService.Debug("Failed to get itemInfo");
                    }
                }
            }
        }

        /// <summary>
        /// Gets the item detail.
        /// </summary>
        /// <returns>The item detail.</returns>
        /// <param name="companyMnemonic">Company mnemonic.</param>
        /// <param name="token">Token.</param>
        /// <param name="appUrl">App URL.</param>
        /// <param name="locMnemonic">Loc mnemonic.</param>
        /// <param name="itemId">Item identifier.</param>
        public async Task<ResponseDetails> GetItemDetail(string companyMnemonic, string token, string appUrl, string locMnemonic, string itemId, bool forceOffline = false, bool isBarCodeScan = false)
        {
            // Looks up a single item by id or barcode text at Settings.CurrentLocationID from the
            // local store, asking for at most one row (start 0, limit 1).
            ResponseDetails responseDetails = null;

            try
            {
                // Unlike IsReturnIssueTx, this also includes bundles when no transaction type is
                // set.
                bool getBundles = _configuration.TransactionType == TransactionType.Issue || _configuration.TransactionType == TransactionType.Return || _configuration.TransactionType == TransactionType.None;

                responseDetails = _utility.GetEmptyResponse();


                (int totalRecords, List<ItemInventoryModel> components) = await ComponentItemRepository.SearchInventoryItems(Convert.ToString(Settings.CurrentLocationID), itemId, 0, 1, getBundles, isBarCodeScan);

                int totalRecord = totalRecords;
                List<ItemInventoryModel> dbComponentInvList = components;

                // Only a null list goes to the error branch. An empty list still returns OK with
                // zero items and the search's total.
                if (dbComponentInvList != null)
                {
                    // Attachment info is always added here, whatever the transaction type.
                    dbComponentInvList = await ComponentItemRepository.AddItemAttachmentsInfo(dbComponentInvList);

                    App.LoggingService.Debug("inv size: " + dbComponentInvList.Count.ToString());
                    responseDetails.ResponseMessage.Status._Text = HttpStatusCode.OK.ToString();
                    responseDetails.ResponseMessage.Status._TotalRecords = totalRecord.ToString();
                    responseDetails.ResponseMessage.Body.Items = _dAL2SALConverterDelta.DAL2SALComponentItemWithInventory(dbComponentInvList);
                }
                else
                {
                    App.LoggingService.Debug("No inventories found");
                    responseDetails.ResponseMessage.Error = new talrerio.im.Entity.Error();
                    responseDetails.ResponseMessage.Body = null;
                }
            }
            catch (MPException ex)
            {
                await ShowExceptionAlert(ex);
                responseDetails = GetCustomError(QuasaLio.AppResources.NetworkError, 1000.ToString());
            }
            catch (SQLiteException sqEx)
            {
                App.LoggingService.Info("Database exception in GetIssuedItemDetails API : " + sqEx.Message);
                responseDetails = GetCustomError(sqEx.Message, 1100.ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in GetIssuedItemDetails API :" + ex.Message);
                throw ex;
            }

            return responseDetails;
        }
    }
}
