/*
 * Sends inventory transactions to a REST service when the device is online, or to offline handlers
 * when it is not, and then applies accepted ones to the local stock tables. Transaction is the
 * entry point: it checks connectivity, casts the generic list to the request type for the
 * TransactionType, and posts it or calls handleOfflineTransaction. On an OK status it calls
 * SaveInventoryInLocalDeltaDb, which changes a bin and then recomputes the inventory quantity from
 * all active bins. Other helpers apply or reverse bin changes scaled by the issue conversion
 * factor. saveOfflineIssueReturn updates a second local store whose rows are keyed by item and
 * location strings.
 */
using SQLite;
using SQLiteNetExtensions.Extensions;
using QuasaLio;
using QuasaLio.Logger;
using Newtonsoft.Json;
using Plugin.RestClient;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Entity = talrerio.im.Entity;

using Xamarin.Essentials;
using talrerio.im.Entity;
using System.Diagnostics.CodeAnalysis;
using QuasaLio.Sync.DAL;
using QuasaLio.DAL;
using InventoryRepository = QuasaLio.Sync.DAL.InventoryRepository;

namespace talrerio.im.DM
{
    public sealed partial class DataManager
    {
        /// <summary>
        /// Returns the response type of the post issue API
        /// </summary>
        /// <param name="CompanyMnemonic">Company Mnemonic</param>
        /// <param name="Token">Authentication Token</param>
        /// <param name="AppUrl">URL</param>
        /// <param name="inv">List of Issue for each items</param>
        /// <returns></returns>
        public async Task<ResponseDetails> Transaction<T>(TransactionType transactionType, string CompanyMnemonic, string Token, string AppUrl, List<T> inv, bool isBundle = false, bool isBatch = false)
        {
            // Stays null when no case matches the type (for example CheckStock while online), and
            // null is then returned to the caller.
            ResponseDetails resDetails = null;
            try
            {
                // Connectivity alone chooses the path: the REST post when online,
                // handleOfflineTransaction when offline.
                if (IsConnectedToIntrenet())
                {
                    // A new client is created for each call, and its generic argument is the type
                    // the response is read into.
                    var restHelper = new RestClient<ResponseDetails>();
                    switch (transactionType)
                    {
                        case TransactionType.Issue:
                            {
                                // Cast throws InvalidCastException if any element is not an
                                // IssueInv; the general catch below logs it and rethrows it.
                                var req = inv.Cast<IssueInv>().ToList();
                                // isBundle is passed to the issue and return posts only; isBatch
                                // is used only on the offline path.
                                resDetails = await restHelper.PostIssueItemInventory(CompanyMnemonic, Token, AppUrl, req, isBundle);
                                // The status text must equal "OK" exactly, since
                                // HttpStatusCode.OK.ToString() yields that name. Any other text
                                // leaves resDetails as it is and skips the local update.
                                if (resDetails != null)
                                    if (resDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                                    {
                                        // Runs only after the server answers OK, so failed posts
                                        // leave local quantities untouched.
                                        await SaveInventoryInLocalDeltaDb(inv, transactionType);
                                    }
                                break;
                            }
                        case TransactionType.Return:
                            {
                                var req = inv.Cast<ReturnInv>().ToList();
                                // Same flow as issue. The local update for Return adds the
                                // quantity back to the bin instead of subtracting it.
                                resDetails = await restHelper.PostReturnItemInventory(CompanyMnemonic, Token, AppUrl, req, isBundle);
                                if (resDetails != null)
                                    if (resDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                                    {
                                        await SaveInventoryInLocalDeltaDb(inv, transactionType);
                                    }
                                break;
                            }
                        case TransactionType.CycleCount:
                            {
                                var req = inv.Cast<CycleCountInv>().ToList();
                                // Cycle count takes no bundle flag, and its request items are
                                // CycleCountInv, the same type Destock and SupplementalRestock
                                // use.
                                resDetails = await restHelper.PostCycleCount(CompanyMnemonic, Token, AppUrl, req);
                                if (resDetails != null)
                                    if (resDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                                    {
                                        await SaveInventoryInLocalDeltaDb(inv, transactionType);
                                    }
                                break;
                            }
                        case TransactionType.Destock:
                            {
                                var req = inv.Cast<CycleCountInv>().ToList();
                                // Destock posts the same CycleCountInv list to its own endpoint;
                                // the local update later subtracts quantity for this type.
                                resDetails = await restHelper.PostDestock(CompanyMnemonic, Token, AppUrl, req);
                                if (resDetails != null)
                                    if (resDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                                    {
                                        await SaveInventoryInLocalDeltaDb(inv, transactionType);
                                    }
                                break;
                            }
                        case TransactionType.SupplementalRestock:
                            {
                                var req = inv.Cast<CycleCountInv>().ToList();
                                // Supplemental restock posts through PostRestock; the local update
                                // later adds quantity for this type.
                                resDetails = await restHelper.PostRestock(CompanyMnemonic, Token, AppUrl, req);
                                if (resDetails != null)
                                    if (resDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                                    {
                                        await SaveInventoryInLocalDeltaDb(inv, transactionType);
                                    }
                                break;
                            }
                        case TransactionType.Receive:
                            {
                                // Generic lists are invariant, so this cast succeeds only when T
                                // is exactly PostRestockReq. Any other list is treated as transfer
                                // requisitions and cast to PostTransferReq.
                                if (inv as List<PostRestockReq> != null)
                                {
                                    var restockReqItems = inv.Cast<PostRestockReq>().ToList();
                                    // This call uses the configured endpoint instead of the AppUrl
                                    // argument, but still sends the Token argument.
                                    resDetails = await restHelper.PostRestockRequisition(CompanyMnemonic, Token, _configuration.AppEndPoint, restockReqItems);
                                    // Receive and outbound transfer make no local quantity update
                                    // here, even on an OK response.
                                    break;
                                }
                                else
                                {
                                    var req = inv.Cast<PostTransferReq>().ToList();
                                    // Transfer posts use the configured token and endpoint, so the
                                    // Token and AppUrl arguments have no effect on them.
                                    resDetails = await restHelper.PostTransferRequisition(CompanyMnemonic, _configuration.Token, _configuration.AppEndPoint, req, TransactionType.Receive);
                                    break;
                                }
                            }
                        case TransactionType.OutboundTransfer:
                            {
                                var req = inv.Cast<PostTransferReq>().ToList();
                                resDetails = await restHelper.PostTransferRequisition(CompanyMnemonic, _configuration.Token, _configuration.AppEndPoint, req, TransactionType.OutboundTransfer);
                                break;
                            }
                         case TransactionType.FreeIssueReplenishment:
                            {
                                // Only the first element is posted. An empty list makes the
                                // indexer throw ArgumentOutOfRangeException, which is logged and
                                // rethrown.
                                var req = inv.Cast<ReplenishInventory>().ToList()[0];
                                if(req != null)
                                {
                                    var ss = _utility.GetCurrentTransDateTime();
                                    // The due date is overwritten with the current transaction
                                    // time. In this format T and Z are written as literal
                                    // characters, and no time-zone conversion happens here.
                                    req._DueDate = ss.ToString("yyyy-MM-ddTHH:mm:ssZ");
                                }
                                // The replenishment result is returned without any local stock
                                // change.
                                resDetails = await restHelper.PostFreeIssueData(CompanyMnemonic, Token, AppUrl, req);
                                break;
                            }
                        case TransactionType.CreateTransfer:
                            {
                                var req = inv.Cast<CreateTransferReq>().ToList();
                                // Create transfer passes null for the transfer list and sends its
                                // requests in the last argument instead.
                                resDetails = await restHelper.PostTransferRequisition(CompanyMnemonic, _configuration.Token, _configuration.AppEndPoint, null, TransactionType.CreateTransfer, req);
                                break;
                            }
                    }
                    // Error details are logged only when there is a response that is not OK and
                    // carries at least one error detail.
                    if (resDetails != null && !MPValidation.IsResponseMessageOK(resDetails) &&
                        resDetails.ResponseMessage.Error.ErrorDetails.ErrorDetail.Any())
                    {
                        // The log text comes from a utility helper applied to the whole response,
                        // and it is written at Info level.
                        string msg = _utility.GetTransactionEncryptPWDEnvelopeResponse(resDetails);
                        App.LoggingService.Info(msg);
                    }
                }
                else
                {
                    // A local OK response from the offline handler then updates the local stock.
                    resDetails = await handleOfflineTransaction(inv, transactionType ,isBundle, isBatch);
                    // Offline handlers produce a response locally, and an OK status from them
                    // triggers the same local update as an online success.
                    if (resDetails != null)
                        if (resDetails.ResponseMessage.Status._Text.Equals(HttpStatusCode.OK.ToString()))
                        {
                            await SaveInventoryInLocalDeltaDb(inv, transactionType);
                        }
                }
            }
            catch (MPException ex)
            {
                // The user sees an alert, and the caller gets a network-error response carrying
                // the MPException code instead of an exception.
                await ShowExceptionAlert(ex);
                resDetails = GetCustomError(AppResources.NetworkError, ((int)Utility.Constants.WSExceptions.MPException).ToString());
            }
            catch (SQLiteException ex)
            {
                App.LoggingService.Info("Database exception in Transaction API : " + ex.Message);
                // Covers database failures during the local update as well. A transaction the
                // server already accepted can therefore still come back as a DBException-coded
                // error.
                resDetails = GetCustomError(ex.Message, ((int)Utility.Constants.WSExceptions.DBException).ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in Transaction API:" + ex.Message);
                // Every other exception is logged and then propagated to the caller.
                throw ex;
            }
            return resDetails;
        }

        /// <summary>
        /// Issue and Return change the item's first bin; destock, supplemental restock and cycle
        /// count change the counted bin (UpdateInventory). Every other transaction type is a no-op.
        /// </summary>
        public async Task SaveInventoryInLocalDeltaDb<T>(List<T> inv, TransactionType transactionType)
        {
            switch (transactionType)
            {
                case (TransactionType.Issue):
                    {
                        // The list must really be a List<IssueInv>. Otherwise the as cast yields
                        // null and the foreach throws NullReferenceException.
                        var issue = inv as List<IssueInv>;
                        foreach (var req in issue)
                            await UpdateIssue(transactionType, req.ItemID, Convert.ToDouble(req._Qty));
                        break;
                    }
                case (TransactionType.Return):
                    {
                        var issue = inv as List<ReturnInv>;
                        foreach (var req in issue)
                            await UpdateReturn(transactionType, req.ItemID, Convert.ToDouble(req._Qty));
                        break;
                    }
                case (TransactionType.Destock):
                case (TransactionType.SupplementalRestock):
                case (TransactionType.CycleCount):
                    // The whole list is handed over in one call, and UpdateInventory handles each
                    // item.
                    await UpdateInventory(inv, transactionType);
                    break;
            }
        }
        /// <summary>
        /// Looks up the item's inventory row at the configured default location, not the location
        /// in the request. With a bin of 30 and Qty 5, the bin becomes 25. No lower bound is
        /// checked, so a bin can go negative.
        /// </summary>
        async Task UpdateIssue(TransactionType transactionType, Guid ItemID, double Qty)
        {
            var inventory = await InventoryRepository.Get(x => x.ItemID == ItemID && x.InventoryLocationID == _configuration.DefaultLocationID);
            if (null != inventory)
            {
                // Only the first bin of the item at the configured location is changed. If the
                // item has no bin there, nothing is updated.
                var invBinService = new QuasaLio.Sync.DAL.InventoryBinRepository();
                // Only bins whose DeleteDate is null count, and Get returns a single one of them.
                var invBin = await invBinService.Get(x => x.InventoryID == inventory.ID && x.DeleteDate == null);
                if (null != invBin)
                {
                    invBin.Quantity = invBin.Quantity - Qty;
                    await invBinService.Update(invBin);
                    // QOH must be recomputed after the bin is saved, because the sum reads the
                    // stored bins.
                    await UpdateInvQtyAsPerInvBins(inventory);
                }
            }
        }
        /// <summary>
        /// Mirror of UpdateIssue: the same lookup, but the quantity is added, so a bin of 30 with
        /// Qty 5 becomes 35 before QOH is recomputed.
        /// </summary>
        async Task UpdateReturn(TransactionType transactionType, Guid ItemID, double Qty)
        {
            var inventory = await InventoryRepository.Get(x => x.ItemID == ItemID && x.InventoryLocationID == _configuration.DefaultLocationID);
            if (null != inventory)
            {
                var invBinService = new QuasaLio.Sync.DAL.InventoryBinRepository();
                var invBin = await invBinService.Get(x => x.InventoryID == inventory.ID && x.DeleteDate == null);
                if (null != invBin)
                {
                    invBin.Quantity = invBin.Quantity + Qty;
                    await invBinService.Update(invBin);
                    await UpdateInvQtyAsPerInvBins(inventory);
                }
            }
        }


        /// <summary>
        /// Sets QOH to the sum of all bin quantities divided by the issue conversion factor (1 when unset). Example:
        /// bins 12 and 24 with a factor of 12 give QOH 3. With no bins, QOH becomes 0. A factor
        /// that converts to 0 throws DivideByZeroException on the decimal division.
        /// </summary>
        async Task UpdateInvQtyAsPerInvBins(QuasaLio.BusinessLayer.Entity.DeltaEntities.Inventory inventory)
        {
            decimal sumof_listinvBin = 0;
            var invBinService = new QuasaLio.Sync.DAL.InventoryBinRepository();
            // Summing in decimal avoids double rounding during the total. The result is converted
            // back to double only when it is stored.
            var lstInvBin = await invBinService.GetAllWithChildren(x => x.InventoryID == inventory.ID && x.DeleteDate == null);
            if (null != lstInvBin && lstInvBin.Count != 0)
            {
                foreach(var inv in lstInvBin)
                {
                    sumof_listinvBin = sumof_listinvBin + Convert.ToDecimal(inv.Quantity);
                }
                sumof_listinvBin  = sumof_listinvBin / Convert.ToDecimal(inventory.IssueConversionFactor ?? 1);
            }
            inventory.Quantity = Convert.ToDouble(sumof_listinvBin);
            await InventoryRepository.Update(inventory);
        }
        /// <summary>
        /// txQty is in issue units and is multiplied by the factor to get bin units. With a factor
        /// of 12, a restock of "2" adds 24, a cycle count of "3" sets the bin to 36, and a destock
        /// of "1" subtracts 12. Any other type leaves the quantity unchanged but still saves the
        /// bin.
        /// </summary>
        private async Task updateInventoryAtBinQty(QuasaLio.BusinessLayer.Entity.DeltaEntities.InventoryBin inventoryBin, string txQty, QuasaLio.BusinessLayer.Entity.DeltaEntities.Inventory inventory ,TransactionType transactionType)
        {
            if (inventoryBin != null)
            {
                switch (transactionType)
                {
                    case (TransactionType.SupplementalRestock):
                        inventoryBin.Quantity = inventoryBin.Quantity + Convert.ToDouble(txQty) * (inventory.IssueConversionFactor ?? 1) ;
                        break;
                    case (TransactionType.CycleCount):
                        inventoryBin.Quantity = Convert.ToDouble(txQty) * (inventory.IssueConversionFactor ?? 1);
                        break;
                    case (TransactionType.Destock):
                        inventoryBin.Quantity = inventoryBin.Quantity - Convert.ToDouble(txQty) * (inventory.IssueConversionFactor ?? 1);
                        break;
                    case (TransactionType.Issue):
                        inventoryBin.Quantity = inventoryBin.Quantity - Convert.ToDouble(txQty) * (inventory.IssueConversionFactor ?? 1);
                        break;
                    case (TransactionType.Return):
                        inventoryBin.Quantity = inventoryBin.Quantity + Convert.ToDouble(txQty) * (inventory.IssueConversionFactor ?? 1);
                        break;
                }
                // The bin is saved through the class-level repository, and the inventory's QOH is
                // not recomputed here.
                await InventoryBinRepository.Update(inventoryBin);
            }
        }

        /// <summary>
        /// Reverses a return by subtracting the scaled quantity from the first active bin. With a
        /// bin of 40, Qty 2 and factor 10, the bin becomes 20. A null inventory skips everything.
        /// </summary>
        async Task UpdateReturnTransaction(ReturnInv issue, QuasaLio.BusinessLayer.Entity.DeltaEntities.Inventory inventory)
        {
            var invBinService = new QuasaLio.Sync.DAL.InventoryBinRepository();
            var invBin = inventory == null ? null : await invBinService.Get(x => x.InventoryID == inventory.ID && x.DeleteDate == null);
            if (null != invBin)
            {
                // Unlike UpdateReturn, this applies the conversion factor to the quantity.
                invBin.Quantity = invBin.Quantity - Convert.ToDouble(issue._Qty) * (inventory.IssueConversionFactor ?? 1);
                await invBinService.Update(invBin);
                await RevertInvQtyAsPerInvBins(inventory);
            }
        }
        /// <summary>
        /// Reverses an issue by adding the scaled quantity back to the first active bin. With a bin
        /// of 5, Qty 1 and factor 6, the bin becomes 11. QOH is then recomputed.
        /// </summary>
        async Task UpdateIssueTransaction(IssueInv issue, QuasaLio.BusinessLayer.Entity.DeltaEntities.Inventory inventory)
        {
            var invBinService = new QuasaLio.Sync.DAL.InventoryBinRepository();
            var invBin = inventory == null ? null : await invBinService.Get(x => x.InventoryID == inventory.ID && x.DeleteDate == null);
            if (null != invBin)
            {
                invBin.Quantity = invBin.Quantity + Convert.ToDouble(issue._Qty) * (inventory.IssueConversionFactor ?? 1);
                await invBinService.Update(invBin);
                await RevertInvQtyAsPerInvBins(inventory);
            }
        }

        /// <summary>
        /// Same calculation as UpdateInvQtyAsPerInvBins. Active bins of 10 and 20 with no factor
        /// give QOH 30, and no active bins give QOH 0. A factor that converts to 0 throws
        /// DivideByZeroException.
        /// </summary>
        async Task RevertInvQtyAsPerInvBins(QuasaLio.BusinessLayer.Entity.DeltaEntities.Inventory inventory)
        {
            decimal sumof_listinvBin = 0;
            var invBinService = new QuasaLio.Sync.DAL.InventoryBinRepository();
            var lstInvBin = await invBinService.GetAllWithChildren(x => x.InventoryID == inventory.ID && x.DeleteDate == null);
            if (null != lstInvBin && lstInvBin.Count != 0)
            {
                foreach (var inv in lstInvBin)
                {
                    sumof_listinvBin = sumof_listinvBin + Convert.ToDecimal(inv.Quantity);
                }
                sumof_listinvBin = sumof_listinvBin / Convert.ToDecimal(inventory.IssueConversionFactor ?? 1);
            }
            inventory.Quantity = Convert.ToDouble(sumof_listinvBin);
            await InventoryRepository.Update(inventory);
        }
        /// <summary>
        /// Undoes a bin change. A restock is subtracted and a destock added back, both scaled by
        /// the factor. A cycle count restores PreQty as it stands, without scaling. Other types
        /// leave the quantity unchanged but still save the bin.
        /// </summary>
        private async Task revertCycleCountInventoryBinInLocalDeltaDB(QuasaLio.BusinessLayer.Entity.DeltaEntities.InventoryBin inventoryBin, CycleCountInv issue, QuasaLio.BusinessLayer.Entity.DeltaEntities.Inventory inventory, TransactionType transactionType)
        {
            if (inventoryBin != null)
            {
                switch (transactionType)
                {
                    case (TransactionType.SupplementalRestock):
                        inventoryBin.Quantity = inventoryBin.Quantity - Convert.ToDouble(issue._Qty) * (inventory.IssueConversionFactor ?? 1);
                        break;
                    case (TransactionType.CycleCount):
                        // The bin is restored to PreQty whatever the current quantity is, so a
                        // later change to the bin is overwritten.
                        inventoryBin.Quantity = Convert.ToDouble(issue.PreQty);
                        break;
                    case (TransactionType.Destock):
                        inventoryBin.Quantity = inventoryBin.Quantity + Convert.ToDouble(issue._Qty) * (inventory.IssueConversionFactor ?? 1);
                        break;
                }
                await InventoryBinRepository.Update(inventoryBin);
            }
        }

        /// <summary>
        /// Applies an offline transaction to the second local store. Inventory details are loaded
        /// and converted into Db_Entity rows, each request finds its row by the key
        /// "itemId_locMnemonic", and the row's qoh is adjusted. The bin is then synced from the new
        /// qoh, and the row is saved with its children.
        /// </summary>
        public async Task saveOfflineIssueReturn<T>(TransactionType transactionType, List<T> inv)
        {
            var ve = new Controls.DataSource(null, 0, 0);
            // Details are reloaded on every call, and the lookups below see only the rows built
            // from this result.
            var invDetailList = await ve.GetInventoryDetailList("", null, null, null, true);
            var dbInventoryList = new List<Db_Entity.Inventory>();
            var dbInventoryBinList = new List<Db_Entity.InventoryBin>();
            foreach (var itemList in invDetailList.Item1)
            {
                var item = itemList.itemDetails;
                // setDBInventoryList fills the two lists from each item's details.
                setDBInventoryList(dbInventoryList, dbInventoryBinList, item);
            }

            switch (transactionType)
            {
                case (TransactionType.Issue):
                    var issues = inv.Cast<IssueInv>().ToList();
                    foreach (var issue in issues)
                    {
                        // The key joins item ID and location mnemonic with an underscore, for
                        // example item A1 at MAIN gives "A1_MAIN". Requests whose key matches no
                        // row are skipped without notice.
                        var itemLoc = issue._ItemID + "_" + issue._LocMnemonic;
                        var inventory = dbInventoryList?.Find(x => x.item_n_loc.Equals(itemLoc));
                        if (inventory != null)
                        {
                            inventory.qoh = inventory.qoh - _utility.ConvertInt(issue._Qty);
                            // Must follow the qoh change, because the bin quantity is derived from
                            // the updated inventory qoh.
                            await updateInventoryBinInLocalDB(itemLoc, inventory);

                            // Saves the inventory together with its child bins, including the bin
                            // appended by updateInventoryBinInLocalDB.
                            await _inventoryRepo.UpdateWithChildren(inventory);
                        }
                    }
                    break;
                case (TransactionType.Return):
                    var returns = inv.Cast<ReturnInv>().ToList();
                    foreach (var issueReturn in returns)
                    {
                        if (dbInventoryList != null)
                        {
                            var itemLoc = issueReturn._ItemID + "_" + issueReturn._LocMnemonic;
                            var inventory = dbInventoryList.Find(x => x.item_n_loc.Equals(itemLoc));
                            if (inventory != null)
                            {
                                // A return adds its converted quantity to qoh, mirroring the
                                // subtraction for issues above.
                                inventory.qoh = inventory.qoh + _utility.ConvertInt(issueReturn._Qty);
                                await updateInventoryBinInLocalDB(itemLoc, inventory);

                                await _inventoryRepo.UpdateWithChildren(inventory);
                            }
                        }
                    }
                    break;
                case (TransactionType.Destock):
                case (TransactionType.SupplementalRestock):
                case (TransactionType.CycleCount):

                    var cyCounts = inv.Cast<CycleCountInv>().ToList();
                    foreach (var issue in cyCounts)
                    {
                        var itemLoc = issue._ItemID + "_" + issue._LocMnemonic;
                        var inventory = dbInventoryList?.Find(x => x.item_n_loc.Equals(itemLoc));
                        if (inventory != null)
                        {
                            // qoh is adjusted before the bin sync for the same reason as in the
                            // issue case.
                            updateInventoryQOH(issue, inventory, transactionType);
                            await updateInventoryBinInLocalDB(itemLoc, inventory);
                            await _inventoryRepo.UpdateWithChildren(inventory);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Supplemental restock adds _Qty to qoh, cycle count replaces it, and destock subtracts
        /// it. With qoh 10, a destock of 3 gives 7 and a cycle count of 3 gives 3. Other types
        /// leave qoh unchanged.
        /// </summary>
        private static void updateInventoryQOH(CycleCountInv issue, Db_Entity.Inventory inventory, TransactionType transactionType)
        {
            switch (transactionType)
            {
                case (TransactionType.SupplementalRestock):
                    inventory.qoh = inventory.qoh + issue._Qty;
                    break;
                case (TransactionType.CycleCount):
                    inventory.qoh =  issue._Qty;
                    break;
                case (TransactionType.Destock):
                    inventory.qoh = inventory.qoh - issue._Qty;
                    break;
            }
        }

        /// <summary>
        /// Finds the bin with the same item-and-location key. Its qoh is set to the inventory qoh
        /// times the conversion factor, so qoh 4 with factor 6 gives 24. If no bin matches, neither
        /// the inventory nor any bin is touched.
        /// </summary>
        private async Task updateInventoryBinInLocalDB(string itemLoc, Db_Entity.Inventory inventory)
        {
            var ss = await _inventoryBinRepo.Get(x => x.item_n_loc.Equals(itemLoc));
            if (ss != null)
            {
                // A factor that converts to 0 would zero the bin, so in that case the inventory
                // qoh is copied unchanged and the event is logged.
                if (_utility.ConvertInt(inventory.uom_conv_factor) != 0)
                {
                    ss.qoh = inventory.qoh * _utility.ConvertInt(inventory.uom_conv_factor);
                }
                else
                {
                    App.LoggingService.Debug("UOM Conversion factor value 0");
                    ss.qoh = inventory.qoh;
                }
                if (inventory.InventoryBins == null)
                {
                    inventory.InventoryBins = new List<Db_Entity.InventoryBin>();
                }
                // The bin is attached to the inventory's child list so that the later
                // UpdateWithChildren call includes it. It is also saved directly on the next line.
                inventory.InventoryBins.Add(ss);
                await _inventoryBinRepo.Update(ss);
            }
        }

        /// <summary>
        /// Routes an offline transaction to the handler for its type and returns that handler's
        /// response. CreateTransfer has no case and yields null, and CheckStock yields null as
        /// well.
        /// </summary>
        async Task<ResponseDetails> handleOfflineTransaction<T>(List<T> inv, TransactionType transactionType ,bool isBundle ,bool isBatch = false)
        {
            ResponseDetails resDetails = null;
            try
            {
                switch (transactionType)
                {
                    case (TransactionType.Issue):
                        {
                            var issues = inv.Cast<IssueInv>().ToList();
                            // isBatch reaches only the issue, return and replenishment handlers.
                            resDetails = await OfflineIssue(transactionType, isBatch, issues);
                            break;
                        }
                    case (TransactionType.Return):
                        {
                            var returns = inv.Cast<ReturnInv>().ToList();
                            resDetails = await OfflineReturn(transactionType, isBatch, returns);
                            break;
                        }
                    case (TransactionType.Destock):
                    case (TransactionType.SupplementalRestock):
                    case (TransactionType.CycleCount):
                        {
                            var issues = inv.Cast<CycleCountInv>().ToList();
                            resDetails = await OfflineCycleCount(transactionType, issues);
                            break;
                        }
                    case (TransactionType.Receive):
                        {
                            // The command reference tells the shared receive handler which
                            // requisition kind it is processing.
                            var commandRef = "";
                            // Same runtime list-type test as the online Receive case: only a
                            // List<PostRestockReq> is treated as a restock requisition.
                            if (inv as List<PostRestockReq> != null)
                            {
                                commandRef = Utility.Constants.RESTOCK_REQ;
                                var restockReqItems = inv.Cast<PostRestockReq>().ToList();
                                resDetails = await OfflineRecieve(restockReqItems, transactionType, commandRef);
                            }
                            else
                            {
                                commandRef = Utility.Constants.TRANSFER_REQ;
                                var Transferred = inv.Cast<PostTransferReq>().ToList();
                                resDetails = await OfflineRecieve(Transferred, transactionType, commandRef);
                            }
                            break;
                        }
                    case (TransactionType.OutboundTransfer):
                        {
                            // Outbound transfers use the same receive handler, told apart only by
                            // their own command reference.
                            var commandRef = Utility.Constants.OUTBOUND_TRANSFER_REQ;
                            var Transferred = inv.Cast<PostTransferReq>().ToList();
                            resDetails = await OfflineRecieve(Transferred, transactionType, commandRef);
                            break;
                        }
                    case (TransactionType.FreeIssueReplenishment):
                        {
                            // As online, only the first element is used, and an empty list throws,
                            // is logged and is rethrown.
                            var req = inv.Cast<ReplenishInventory>().ToList()[0];
                            resDetails = await OfflineReplenish(req, transactionType, isBatch);
                            break;
                        }
                    case (TransactionType.CheckStock):
                        break;
                }
            }
            catch (SQLiteException ex)
            {
                App.LoggingService.Info("Database exception in handleOfflineTransaction API : " + ex.Message);
                // Database errors become a DBException-coded response, so Transaction still runs
                // its OK check on it and skips the local update.
                resDetails = GetCustomError(ex.Message, ((int)Utility.Constants.WSExceptions.DBException).ToString());
            }
            catch (Exception ex)
            {
                App.LoggingService.Info("Exception in handleOfflineTransaction API :" + ex.Message);
                // Other exceptions are rethrown to Transaction, which logs them again and rethrows
                // them.
                throw ex;
            }
            return resDetails;
        }
    }
}
